/*
 * Checks a first-name field: null input or empty bound text fails as required, text with any
 * character other than ASCII letters, whitespace or hyphens beeps and fails, and all other text
 * passes.
 */
using System.Windows.Controls;
using System.Text.RegularExpressions;
using System.Globalization;
using System.Media;

namespace Teltebex.PalSist.UI.PalSist.Validation
{
    /// <summary>
    /// Validates the first name field.
    /// </summary>
    public class FirstNameValidator : ValidationRule
    {
        public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            if (value != null)
            {
                const string regex = @"^[A-Za-z\s\-]*$";
                string firstName = BindingHelper.GetBoundValue(value) as string;

                if (string.IsNullOrEmpty(firstName))
                {
                    return new ValidationResult(false, "First Name required.");
                }

                // Empty text has already returned, so only the character rule applies here; e.g.
                // "Anne-Marie" passes while "O'Neil" fails on the apostrophe.
                if (!string.IsNullOrEmpty(firstName) && !Regex.IsMatch(firstName, regex))
                {
                    SystemSounds.Beep.Play();
                    return new ValidationResult(false, "Only A-Z a-z - allowed.");
                }
                else if (firstName.Length > 20)
                {
                    //User is typing - do not return an error.
                    SystemSounds.Beep.Play();
                    // Only reached after the pattern matched, so the beep is the only sign of the
                    // length limit.
                    return new ValidationResult(true, null);
                }
                return new ValidationResult(true, null);               
            }

            // Null input gets the same message as empty text.
            return new ValidationResult(false, "First Name required.");
        }
    }
}
