/*
 * Checks a reference field: null input or empty bound text fails as required, and any other text
 * passes, with a beep when it is longer than 20 characters.
 */
using System.Windows.Controls;
using System.Globalization;
using System.Media;

namespace Teltebex.PalSist.UI.PalSist.Validation
{
    /// <summary>
    /// Validates the reference number field.
    /// </summary>
    public class NumberValidator : ValidationRule
    {
        public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            if (value != null)
            {
                string number = BindingHelper.GetBoundValue(value) as string;

                if (string.IsNullOrEmpty(number))
                {
                    return new ValidationResult(false, "Reference required.");
                }
                else if (number.Length > 20)
                {
                    //User is typing - do not return an error.
                    SystemSounds.Beep.Play();
                    return new ValidationResult(true, null);
                }
                // Text of 1 to 20 characters passes silently.
                return new ValidationResult(true, null);
            }

            // Null input is treated the same as empty text.
            return new ValidationResult(false, "Reference required.");
        }
    }
}
