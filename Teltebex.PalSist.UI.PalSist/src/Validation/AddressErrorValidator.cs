/*
 * Turns a search result code held by a binding into a validation message, and each of the codes 1
 * to 6 gives its own failure.
 */
using System.Globalization;
using System.Windows.Controls;

namespace Teltebex.PalSist.UI.PalSist.Validation
{
    /// <summary>
    /// AddressConfig's search result code: 0 is found, any other code says why nothing was.
    /// </summary>
    public class AddressErrorValidator : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            // Only strings can match a case: a number, null, "0" or any code not listed yields
            // ValidResult, so the code must arrive as text to be reported.
            switch (value as string)
            {
                case "1": return new ValidationResult(false, "No saved address found.");
                case "2": return new ValidationResult(false, "Postcode not found.");
                case "3": return new ValidationResult(false, "Postcode not valid for a web search.");
                case "4": return new ValidationResult(false, "Enter at least 2 characters.");
                case "5": return new ValidationResult(false, "Check the address: no buildings were found.");
                case "6": return new ValidationResult(false, "Street not found.");
                default: return ValidationResult.ValidResult;
            }
        }
    }
}
