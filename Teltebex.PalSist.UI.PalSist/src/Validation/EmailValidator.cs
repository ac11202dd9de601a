/*
 * Checks an email field as a WPF validation rule: when EmailTracking is off everything passes,
 * otherwise the bound text is read through BindingHelper and checked by emailHelper. With
 * AddressType 1 and a comma in the text, the list is split and each trimmed entry is checked in
 * turn, returning the first failing result. Empty text fails as required, text over 60 characters
 * passes after a beep without a pattern check, and a pattern mismatch beeps and fails naming the
 * address.
 */
using System;
using System.Windows.Controls;
using System.Windows.Data;
using System.Text.RegularExpressions;
using System.Globalization;
using System.Media;

namespace Teltebex.PalSist.UI.PalSist.Validation
{
    public class EmailValidator : ValidationRule
    {
        public const string EmailRegEx = @"^([\w-\.'!#$%&*/=+?^{|}~]+)@((\[[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\.)|(([\w-]+\.)+))([a-zA-Z]{2,}|[0-9]{1,3})(\]?)$";


        public bool EmailTracking
        {
            get;
            set;
        }

        public int AddressType
        {
            get;
            set;
        }

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            // When false, any value passes without being read.
            if (!this.EmailTracking)
                return new ValidationResult(true, null);

            if (value != null)
            {
                BindingExpression binding = value as BindingExpression;
                string email = BindingHelper.GetBoundValue(value) as string;

                // Without AddressType 1 or a comma, the whole string, commas included, gets a
                // single check.
                if (email != null && email.Contains(",") && AddressType == 1)
                {
                    string[] emails = email.Split(new char[] { ',' });

                    ValidationResult validationResult = null;
                    foreach (string e in emails)
                    {
                        // Stops at the first bad entry and returns its message. The space after
                        // each comma is not part of the address.
                        validationResult = emailHelper(e.Trim());
                        if (!validationResult.IsValid)
                        {                           
                            break;
                        }
                    }

                    return validationResult != null ? validationResult : new ValidationResult(true, null);
                }
                else
                {
                    return emailHelper(email);
                }
            }

            return new ValidationResult(false, "Email required.");
        }

        private ValidationResult emailHelper(string email)
        {
            if (string.IsNullOrEmpty(email))
            {
                return new ValidationResult(false, "Email required.");
            }
            else if (email.Length > 60)
            {
                //User is typing - do not return an error.
                SystemSounds.Beep.Play();
                return new ValidationResult(true, null);
            }

            if (!string.IsNullOrEmpty(email) && !Regex.IsMatch(email, EmailRegEx))
            {
                SystemSounds.Beep.Play();
                return new ValidationResult(false, string.Format("Email: '{0}' is invalid.", email));
            }

            return new ValidationResult(true, null);
        }
    }
}
