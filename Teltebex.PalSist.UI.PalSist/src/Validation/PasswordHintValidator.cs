/*
 * Checks a password hint field: null input or empty bound text fails as required, and any other
 * text passes, with a beep once it is longer than 20 characters.
 */
using System.Windows.Controls;
using System.Globalization;
using System.Media;

namespace Teltebex.PalSist.UI.PalSist.Validation
{
    /// <summary>
    /// Validates the password hint field.
    /// </summary>
    public class PasswordHintValidator : ValidationRule
    {
        public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            if (value != null)
            {
                string passwordHint = BindingHelper.GetBoundValue(value) as string;

                if (string.IsNullOrEmpty(passwordHint))
                {
                    return new ValidationResult(false, "Password Hint required.");
                }
                else if (passwordHint.Length > 20)
                {
                    //User is typing - do not return an error.
                    SystemSounds.Beep.Play();
                    return new ValidationResult(true, null);
                }
                // Text of 1 to 20 characters passes without a beep.
                return new ValidationResult(true, null);
               
            }

            // Null input gets the same required message.
            return new ValidationResult(false, "Password Hint required.");
        }
    }
}
