/*
 * Turns one already-split row of delimited text into a typed record holding job references,
 * collection and delivery details, pallet counts and a rate. The constructor reads each column by
 * fixed position, so the order of the input array defines the whole mapping, and it calls the
 * private time helper to turn the delivery time into seconds. Most columns stay raw strings; only
 * delivery date, delivery time and total rate are converted, and the date and rate conversions can
 * throw on malformed text.
 */
using System;
using System.Linq;

namespace Teltebex.PalSist.Business.Model
{
    /// <summary>
    /// Each instance is filled once, in the constructor, from a positional array; the setters are
    /// public, so callers may overwrite values afterwards.
    /// </summary>
    public class Pall_ExCSV
    {
        // Constructor
        public Pall_ExCSV(string[] values)
        {
            // Every column is guarded by a length check, so a short row leaves its trailing
            // properties empty, zero or DateTime.MinValue rather than failing; a null array is not
            // guarded and throws.
            MP3JobNo        = values.Count() > 0 ? values[0] : string.Empty;
            AccountCode     = values.Count() > 1 ? values[1] : string.Empty;
            JobType         = values.Count() > 2 ? values[2] : string.Empty;
            DelType         = values.Count() > 3 ? values[3] : string.Empty;
            WorkType        = values.Count() > 4 ? values[4] : string.Empty;
            MoveType        = values.Count() > 5 ? values[5] : string.Empty;
            OrderNo         = values.Count() > 6 ? values[6] : string.Empty;
            Ref2            = values.Count() > 7 ? values[7] : string.Empty;
            PallExBarcode   = values.Count() > 8 ? values[8] : string.Empty;
            TailLift        = values.Count() > 9 ? values[9] : string.Empty;
            BookIn          = values.Count() > 10 ? values[10] : string.Empty;
            Instructions    = values.Count() > 11 ? values[11] : string.Empty;
            ColCompany      = values.Count() > 12 ? values[12] : string.Empty;
            ColAddress1     = values.Count() > 13 ? values[13] : string.Empty;
            ColAddress2     = values.Count() > 14 ? values[14] : string.Empty;
            ColTown         = values.Count() > 15 ? values[15] : string.Empty;
            ColCountry      = values.Count() > 16 ? values[16] : string.Empty;
            ColPostCode     = values.Count() > 17 ? values[17] : string.Empty;
            ColContact      = values.Count() > 18 ? values[18] : string.Empty;
            ColTelNo        = values.Count() > 19 ? values[19] : string.Empty;
            ColDate         = values.Count() > 20 ? values[20] : string.Empty;
            ColTime         = values.Count() > 21 ? values[21] : string.Empty;
            DelCompany      = values.Count() > 22 ? values[22] : string.Empty;
            DelAddress1     = values.Count() > 23 ? values[23] : string.Empty;
            DelAddress2     = values.Count() > 24 ? values[24] : string.Empty;
            DelTown         = values.Count() > 25 ? values[25] : string.Empty;
            DelCountry      = values.Count() > 26 ? values[26] : string.Empty;
            DelPostCode     = values.Count() > 27 ? values[27] : string.Empty;
            DelContact      = values.Count() > 28 ? values[28] : string.Empty;
            DelTelNo        = values.Count() > 29 ? values[29] : string.Empty;
            // A missing or empty column gives DateTime.MinValue, while non-empty text is parsed
            // with the current culture and throws FormatException if it is not a date.
            DelDate         = values.Count() > 30 && !string.IsNullOrEmpty(values[30]) ? Convert.ToDateTime(values[30]) : DateTime.MinValue;
            // A column that is present but too short or unparseable yields 0 from the helper, the
            // same value as a missing column.
            DelTime         = values.Count() > 31 ?  timeToSeconds(values[31]) : 0;
            PalletType      = values.Count() > 32 ? values[32] : string.Empty;
            Quantity        = values.Count() > 33 ? values[33] : string.Empty;
            Weight          = values.Count() > 34 ? values[34] : string.Empty;
            LoadingMetres   = values.Count() > 35 ? values[35] : string.Empty;
            FullPallets     = values.Count() > 36 ? values[36] : string.Empty;
            HalfPallets     = values.Count() > 37 ? values[37] : string.Empty;
            QtrPallets      = values.Count() > 38 ? values[38] : string.Empty;
            Bundles         = values.Count() > 39 ? values[39] : string.Empty;
            OversizePlts    = values.Count() > 40 ? values[40] : string.Empty;
            OversizeDims    = values.Count() > 41 ? values[41] : string.Empty;
            ChargeType      = values.Count() > 42 ? values[42] : string.Empty;
            // Double quotes are stripped before both the emptiness test and the parse, so a quoted
            // value such as "12.50" becomes 12.50 and a column holding only quotes becomes zero;
            // other non-numeric text throws.
            TotalRate       = values.Count() > 43 && !string.IsNullOrEmpty(values[43].Replace("\"",string.Empty)) ? Convert.ToDecimal(values[43].Replace("\"", string.Empty)) : decimal.Zero;
        }

        /// <summary>
        /// Converts an "HH:MM" style string into seconds since midnight; for example "14:30" gives
        /// 14 * 3600 + 30 * 60 = 52200.
        /// </summary>
        private int timeToSeconds(string timeString)
        {
            int convertedSeconds = 0;
            // The input must be longer than four characters and its first four characters, after
            // removing colons, must be numeric; a bare "1430" fails the length test and yields 0.
            if (timeString.Length > 4 && int.TryParse(timeString.Replace(":", string.Empty).Substring(0, 4), out convertedSeconds))
            {
                // Hours are read from the first two characters and minutes from positions three
                // and four, which assumes a separator at position two.
                var hour    = Convert.ToInt32(timeString.Substring(0, 2));
                var minutes = Convert.ToInt32(timeString.Substring(3, 2));
                // An out-of-range hour or minute resets both parts, so "25:10" or "10:75" both
                // give 0 rather than a partial value.
                if (hour > 23)
                {
                    hour    = 0;
                    minutes = 0;
                }
                if (minutes > 59)
                {
                    minutes = 0;
                    hour    = 0;
                }
                // Seconds are always zero here, so the result is a whole number of minutes in
                // seconds, at most 86340 for "23:59".
                var convertedTime  = new TimeSpan(hour, minutes, 0);
                return (int)convertedTime.TotalSeconds;
            }
            // Reached only when the check fails, and convertedSeconds is then 0, either untouched
            // or reset by the failed TryParse.
            return convertedSeconds;
        }
        // Proprerties
        public string MP3JobNo { get; set; }
        public string AccountCode { get; set; }
        public string JobType { get; set; }
        public string DelType { get; set; }
        public string WorkType { get; set; }
        public string MoveType { get; set; }
        public string OrderNo { get; set; }
        public string Ref2 { get; set; }
        public string PallExBarcode { get; set; }
        public string TailLift { get; set; }
        public string BookIn { get; set; }
        public string Instructions { get; set; }
        public string ColCompany { get; set; }
        public string ColAddress1 { get; set; }
        public string ColAddress2 { get; set; }
        public string ColTown { get; set; }
        public string ColCountry { get; set; }
        public string ColPostCode { get; set; }
        public string ColContact { get; set; }
        public string ColTelNo { get; set; }
        /// <summary>
        /// Collection date and time stay as raw text, unlike the delivery pair, which are
        /// converted.
        /// </summary>
        public string ColDate { get; set; }
        public string ColTime { get; set; }
        public string DelCompany { get; set; }
        public string DelAddress1 { get; set; }
        public string DelAddress2 { get; set; }
        public string DelTown { get; set; }
        public string DelCountry { get; set; }
        public string DelPostCode { get; set; }
        public string DelContact { get; set; }
        public string DelTelNo { get; set; }
        /// <summary>
        /// DateTime.MinValue marks a missing delivery date.
        /// </summary>
        public DateTime DelDate { get; set; }
        /// <summary>
        /// Seconds since midnight, with 0 standing for both midnight and a missing or invalid time.
        /// </summary>
        public int DelTime { get; set; }
        public string PalletType { get; set; }
        public string Quantity { get; set; }
        public string Weight { get; set; }
        public string LoadingMetres { get; set; }
        public string FullPallets { get; set; }
        public string HalfPallets { get; set; }
        public string QtrPallets { get; set; }
        public string Bundles { get; set; }
        public string OversizePlts { get; set; }
        public string OversizeDims { get; set; }
        public string ChargeType { get; set; }
        /// <summary>
        /// Zero when the column is absent or empty after quote stripping.
        /// </summary>
        public decimal TotalRate { get; set; }
    }
}
