/*
 * Checks a postcode string against a pattern chosen for its country and returns an error line when
 * the postcode does not fit. Message picks a pattern set by comparing the country ID with
 * CountryName values. It then uses either the strict "full" pattern or the lenient one, depending
 * on the fullPostcode flag. Lenient mode first strips every space, so patterns with optional
 * separators accept both spaced and unspaced input. Full mode checks the string exactly as given.
 * The class holds only constant patterns and no state, so each call stands alone.
 */
using System;
using System.Text.RegularExpressions;

namespace Teltebex.PalSist.Business.Model
{
    /// <summary>
    /// A stateless holder of postcode patterns, and every check goes through Message.
    /// </summary>
    public static class PostcodeFormat
    {

        #region RegEx Consts

        /// <summary>
        /// Lenient UK pattern with three alternatives: BFPO plus one to four digits, the literal
        /// GIR 0AA, or a general form. The general form is one or two letters, a digit or R, an
        /// optional letter or digit, then a digit and two letters that exclude C, I, K, M, O and V.
        /// For example CV227QT splits as CV, 2, 2, then 7QT. Letters must be upper case, since no
        /// case-insensitive option is passed to Regex.IsMatch.
        /// </summary>
        private const string uKPostcodeRegEx = @"^BFPO\s{0,1}[0-9]{1,4}$|^GIR 0AA$|^[A-Z]{1,2}[0-9R][0-9A-Z]?\s?[0-9][ABD-HJLNP-UW-Z]{2}$";
        /// <summary>
        /// Every pattern is anchored with ^ and $, so the whole string must match, not just part of
        /// it.
        /// </summary>
        private const string eUPostcodeNNNNRegEx = @"^([0-9]{4})$";
        private const string eUPostcodeNNNNNRegEx = @"^([0-9]{5})$";
        /// <summary>
        /// The separator is optional, and lenient mode has already removed spaces, so in practice
        /// this matches five digits.
        /// </summary>
        private const string eUPostcodeNNNSNNRegEx = @"^([0-9]{3}\s?[0-9]{2})$";
        /// <summary>
        /// The country prefix group is optional, so both LV-1234 and 1234 pass; the FI, CY, LT and
        /// SI patterns below work the same way.
        /// </summary>
        private const string eUPostcodeLV_NNNNRegEx = @"^(LV-)?([0-9]{4})$";
        private const string eUPostcodeFI_NNNNNRegEx = @"^(FI-)?([0-9]{5})$";
        private const string eUPostcodeCY_NNNNRegEx = @"^(CY-)?([0-9]{4})$";
        private const string eUPostcodeLT_NNNNNRegEx = @"^(LT-)?([0-9]{5})$";
        private const string eUPostcodeSI_NNNNRegEx = @"^(SI-)?([0-9]{4})$";
        /// <summary>
        /// Three upper-case letters, an optional hyphen, then exactly four digits, e.g. ABC1234 or
        /// ABC-1234.
        /// </summary>
        private const string eUPostcodeAAASNNNNRegEx = @"^([A-Z]{3}-?[0-9]{4})$";
        /// <summary>
        /// The two trailing letters are optional as a group, so 1234 and 1234AB match but 1234A
        /// does not.
        /// </summary>
        private const string eUPostcodeNNNNSAARegEx = @"^([0-9]{4}\s?([A-Z]{2})?)$";
        private const string eUPostcodeNN_NNNRegEx = @"^([0-9]{2}-?[0-9]{3})$";
        private const string eUPostcodeNNNN_NNNRegEx = @"^([0-9]{4}-?[0-9]{3})$";
        /// <summary>
        /// IE, then one or two digits, an optional space and one final digit, so IE12 and IE123
        /// both pass. In .NET, \d matches any Unicode decimal digit, which is wider than the [0-9]
        /// classes in the other patterns.
        /// </summary>
        private const string irePostcodeRegEx = @"^IE\d{1,2}\s?\d$";
        /*Full Postcodes*/
        private const string uKFullPostcodeRegEx = @"^BFPO\s{0,1}[0-9]{1,4}$|^GIR 0AA$|^[A-Z]{1,2}[0-9R][0-9A-Z]?\s[0-9][ABD-HJLNP-UW-Z]{2}$";
        /// <summary>
        /// Full patterns mirror the lenient ones but make the space or hyphen mandatory, e.g. 123
        /// 45 passes here while 12345 does not.
        /// </summary>
        private const string eUFullPostcodeNNNSNNRegEx = @"^([0-9]{3}\s[0-9]{2})$";
        private const string eUFullPostcodeLV_NNNNRegEx = @"^(LV-)([0-9]{4})$";
        private const string eUFullPostcodeFI_NNNNNRegEx = @"^(FI-)([0-9]{5})$";
        private const string eUFullPostcodeCY_NNNNRegEx = @"^(CY-)([0-9]{4})$";
        private const string eUFullPostcodeLT_NNNNNRegEx = @"^(LT-)([0-9]{5})$";
        private const string eUFullPostcodeSI_NNNNRegEx = @"^(SI-)([0-9]{4})$";
        private const string eUFullPostcodeAAASNNNNRegEx = @"^([A-Z]{3}-[0-9]{4})$";
        private const string eUFullPostcodeNNNNSAARegEx = @"^([0-9]{4}\s([A-Z]{2}))$";
        private const string eUFullPostcodeNN_NNNRegEx = @"^([0-9]{2}-[0-9]{3})$";
        private const string eUFullPostcodeNNNN_NNNRegEx = @"^([0-9]{4}-[0-9]{3})$";
        /// <summary>
        /// The full Irish form needs exactly one whitespace character before the last digit, e.g.
        /// IE12 3.
        /// </summary>
        private const string ireFullPostcodeRegEx = @"^IE\d{1,2}\s\d$";

        #endregion

        /// <summary>
        /// Only one branch of the country if/else chain runs, so the message gains at most one
        /// line.
        /// </summary>
        public static string Message(int countryID, string postcode, bool fullPostcode = false)
        {
            string message = string.Empty;
            if (!fullPostcode)
            {
                // Removes only ordinary spaces, not tabs or hyphens, so 12-345 keeps its hyphen
                // and must still match a pattern that allows it. Full mode skips this step so that
                // the separators themselves can be checked.
                postcode = postcode.Replace(" ", string.Empty);
            }
            //United Kingdom
            if (countryID >= (int)CountryName.England)
            {
                // The country test before this uses >=, so every ID whose value is at or above
                // England's value lands in this UK branch. Because this test comes first, it wins
                // over all the later equality tests.
                if (fullPostcode)
                {
                    // An empty string fails every pattern, since each needs at least one
                    // character, so it gets the same message as a malformed postcode.
                    if (!Regex.IsMatch(postcode, uKFullPostcodeRegEx) || String.IsNullOrEmpty(postcode))
                    {
                        // Full UK mode needs exactly one space between the two halves, so CV227QT
                        // fails here although it passes in lenient mode.
                        message += "Postcode format must be AANN NAA, e.g. CV22 7QT" + Environment.NewLine;
                    }
                }
                else
                {
                    // Spaces were removed above, so CV22 7QT arrives as CV227QT and matches
                    // through the optional \s?.
                    if (!Regex.IsMatch(postcode, uKPostcodeRegEx) || String.IsNullOrEmpty(postcode))
                    {
                        message += "Postcode format must be AANNNAA, e.g. CV227QT" + Environment.NewLine;
                    }
                }
            }
            //Ireland
            else if (countryID == (int)CountryName.Ireland)
            {
                if (fullPostcode)
                {
                    if (!Regex.IsMatch(postcode, ireFullPostcodeRegEx) || String.IsNullOrEmpty(postcode))
                    {
                        message += "Postcode format must be IENN N or IEN N" + Environment.NewLine;
                    }
                }
                else
                {
                    // After space removal, IE12 3 becomes IE123, which matches with two digits
                    // before the final one.
                    if (!Regex.IsMatch(postcode, irePostcodeRegEx) || String.IsNullOrEmpty(postcode))
                    {
                        message += "Postcode format must be IENNN or IENN" + Environment.NewLine;
                    }
                }
            }
            else if (countryID == (int)CountryName.Austria || countryID == (int)CountryName.Belgium || countryID == (int)CountryName.Bulgaria || countryID == (int)CountryName.Denmark || countryID == (int)CountryName.Hungary || countryID == (int)CountryName.Luxembourg)
            {
                // The same four-digit pattern serves both modes, and only lenient mode has
                // stripped spaces. So 1 234 passes in lenient mode but fails in full mode.
                if (!Regex.IsMatch(postcode, eUPostcodeNNNNRegEx) || String.IsNullOrEmpty(postcode))
                {
                    message += "Postcode format must be NNNN" + Environment.NewLine;
                }
            }
            else if (countryID == (int)CountryName.Estonia || countryID == (int)CountryName.Finland || countryID == (int)CountryName.France || countryID == (int)CountryName.Germany || countryID == (int)CountryName.Italy || countryID == (int)CountryName.Lithuania || countryID == (int)CountryName.Spain || countryID == (int)CountryName.Romania)
            {
                // Exactly five digits with no full variant, so fullPostcode matters here only
                // through the space stripping.
                if (!Regex.IsMatch(postcode, eUPostcodeNNNNNRegEx) || String.IsNullOrEmpty(postcode))
                {
                    message += "Postcode format must be NNNNN" + Environment.NewLine;
                }
            }
            else if (countryID == (int)CountryName.CzechRepublic || countryID == (int)CountryName.Slovakia || countryID == (int)CountryName.Sweden)
            {
                if (fullPostcode)
                {
                    // Full mode requires the space after the third digit, so 12345 fails here.
                    if (!Regex.IsMatch(postcode, eUFullPostcodeNNNSNNRegEx) || String.IsNullOrEmpty(postcode))
                    {
                        message += "Postcode format must be NNN NN" + Environment.NewLine;
                    }
                }
                else
                {
                    // An input of 123 45 becomes 12345 after stripping and passes.
                    if (!Regex.IsMatch(postcode, eUPostcodeNNNSNNRegEx) || String.IsNullOrEmpty(postcode))
                    {
                        message += "Postcode format must be NNNNN" + Environment.NewLine;
                    }
                }
            }
            //Latvia
            else if (countryID == (int)CountryName.Latvia)
            {
                if (fullPostcode)
                {
                    // Full mode demands the LV- prefix, so a plain 1234 fails here.
                    if (!Regex.IsMatch(postcode, eUFullPostcodeLV_NNNNRegEx) || String.IsNullOrEmpty(postcode))
                    {
                        message += "Postcode format must be LV-NNNN" + Environment.NewLine;
                    }
                }
                else
                {
                    // Lenient mode accepts LV-1234 or 1234, but a lower-case lv- prefix fails.
                    if (!Regex.IsMatch(postcode, eUPostcodeLV_NNNNRegEx) || String.IsNullOrEmpty(postcode))
                    {
                        message += "Postcode format must be LV-NNNN (LV- optional)" + Environment.NewLine;
                    }
                }
            }
            //Cyprus
            else if (countryID == (int)CountryName.Cyprus)
            {
                if (fullPostcode)
                {
                    // As with Latvia, the CY- prefix is required only in full mode.
                    if (!Regex.IsMatch(postcode, eUFullPostcodeCY_NNNNRegEx) || String.IsNullOrEmpty(postcode))
                    {
                        message += "Postcode format must be CY-NNNN" + Environment.NewLine;
                    }
                }
                else
                {
                    if (!Regex.IsMatch(postcode, eUPostcodeCY_NNNNRegEx) || String.IsNullOrEmpty(postcode))
                    {
                        message += "Postcode format must be CY-NNNN (CY- optional)" + Environment.NewLine;
                    }
                }
            }
            //Slovenia
            else if (countryID == (int)CountryName.Slovenia)
            {
                if (fullPostcode)
                {
                    // As with Latvia, the SI- prefix is required only in full mode.
                    if (!Regex.IsMatch(postcode, eUFullPostcodeSI_NNNNRegEx) || String.IsNullOrEmpty(postcode))
                    {
                        message += "Postcode format must be SI-NNNN" + Environment.NewLine;
                    }
                }
                else
                {
                    if (!Regex.IsMatch(postcode, eUPostcodeSI_NNNNRegEx) || String.IsNullOrEmpty(postcode))
                    {
                        message += "Postcode format must be SI-NNNN (SI- optional)" + Environment.NewLine;
                    }
                }
            }
            else if (countryID == (int)CountryName.Malta)
            {
                if (fullPostcode)
                {
                    // The full form requires the hyphen, e.g. ABC-1234.
                    if (!Regex.IsMatch(postcode, eUFullPostcodeAAASNNNNRegEx) || String.IsNullOrEmpty(postcode))
                    {
                        message += "Postcode format must be AAA-NNNNN" + Environment.NewLine;
                    }
                }
                else
                {
                    // Both ABC1234 and ABC-1234 pass, and stripping turns ABC 1234 into ABC1234.
                    if (!Regex.IsMatch(postcode, eUPostcodeAAASNNNNRegEx) || String.IsNullOrEmpty(postcode))
                    {
                        message += "Postcode format must be AAA-NNNNN (- optional)" + Environment.NewLine;
                    }
                }
            }
            else if (countryID == (int)CountryName.Netherlands)
            {
                if (fullPostcode)
                {
                    // The full Dutch form requires the space and both letters, so 1234 AB passes
                    // and a bare 1234 fails.
                    if (!Regex.IsMatch(postcode, eUFullPostcodeNNNNSAARegEx) || String.IsNullOrEmpty(postcode))
                    {
                        message += "Postcode format must be NNNN AA" + Environment.NewLine;
                    }
                }
                else
                {
                    // After stripping, 1234 AB becomes 1234AB and passes, and 1234 alone also
                    // passes.
                    if (!Regex.IsMatch(postcode, eUPostcodeNNNNSAARegEx) || String.IsNullOrEmpty(postcode))
                    {
                        message += "Postcode format must be NNNN AA (AA - optional)" + Environment.NewLine;
                    }
                }
            }
            //Poland
            else if (countryID == (int)CountryName.Poland)
            {
                if (fullPostcode)
                {
                    // The full Polish form requires the hyphen, e.g. 12-345.
                    if (!Regex.IsMatch(postcode, eUFullPostcodeNN_NNNRegEx) || String.IsNullOrEmpty(postcode))
                    {
                        message += "Postcode format must be NN-NNN" + Environment.NewLine;
                    }
                }
                else
                {
                    // The hyphen stays optional, so 12-345 and 12345 pass, and 12 345 is stripped
                    // to 12345 and passes too.
                    if (!Regex.IsMatch(postcode, eUPostcodeNN_NNNRegEx) || String.IsNullOrEmpty(postcode))
                    {
                        message += "Postcode format must be NN-NNN (- optional)" + Environment.NewLine;
                    }
                }
            }
            //Portugal
            else if (countryID == (int)CountryName.Portugal)
            {
                if (fullPostcode)
                {
                    // The hyphen is required here, so 1234-567 passes and 1234567 fails.
                    if (!Regex.IsMatch(postcode, eUFullPostcodeNNNN_NNNRegEx) || String.IsNullOrEmpty(postcode))
                    {
                        message += "Postcode format must be NNNN-NNN" + Environment.NewLine;
                    }
                }
                else
                {
                    // Both 1234-567 and 1234567 pass in lenient mode.
                    if (!Regex.IsMatch(postcode, eUPostcodeNNNN_NNNRegEx) || String.IsNullOrEmpty(postcode))
                    {
                        message += "Postcode format must be NNNN-NNN (- optional)" + Environment.NewLine;
                    }
                }
            }
            else
            {
                // Any country ID not matched above falls back to the four-digit check, in either
                // mode.
                if (!Regex.IsMatch(postcode, eUPostcodeNNNNRegEx) || String.IsNullOrEmpty(postcode))
                {
                    message += "Postcode format must be NNNN" + Environment.NewLine;
                }
            }
            // The message is still empty when the postcode fits; otherwise it holds one line
            // ending in Environment.NewLine.
            return message;
        }
    }
}
