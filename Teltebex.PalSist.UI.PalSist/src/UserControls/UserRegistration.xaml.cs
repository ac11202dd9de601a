/*
 * Code-behind for a WPF registration form that cleans and limits what the user types in the name,
 * email, password and hint fields, and pushes each field to its binding source at chosen moments.
 * The text handlers drop disallowed characters, cut text to a maximum length, and use a "char
 * removed" flag so the change they cause themselves is not handled twice. The password handlers
 * track an edit to the first password in passwordChanged, empty the confirmation box when the
 * password loses focus, and clear the flag when the confirmation is validated. Save_Helper
 * combines binding errors, required fields, an email pattern and that flag into one go/no-go
 * result.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Text.RegularExpressions;

using Teltebex.PalSist.Business.Services;
using Teltebex.PalSist.Business.Model;
using Teltebex.PalSist.UI.PalSist.CustomClasses;
using System.Windows.Navigation;
using System.Diagnostics;

namespace Teltebex.PalSist.UI.PalSist.UserControls
{
    /// <summary>
    /// Interaction logic for UserRegistration.xaml
    /// </summary>
    public partial class UserRegistration : UserControl
    {
        #region Properties
        /// <summary>
        /// Shared by both password boxes; when set, the next PasswordChanged only clears it,
        /// because that event came from the truncation in passwordChangeHelper.
        /// </summary>
        private bool charRemoved;

        // To suppress the bad confirm password warning during password changing.
        public bool passwordChanged { get; set; }
        #endregion

        #region Events
        public UserRegistration()
        {
            InitializeComponent();
            charRemoved = false;
            passwordChanged = false;
        }

        #region First Name
        private void firstName_TextChanged(object sender, TextChangedEventArgs e)
        {
            var check = "^[A-Za-z\\s\\-]*$";

            var textbox = sender as cTextBox;
            var textNoMatch = !Regex.IsMatch(textbox.Text, check);

            var binding = textbox.GetBindingExpression(TextBox.TextProperty);

            // When the handler sets Text itself, it sets CharRemoved first, so the TextChanged
            // that this assignment raises takes the else branch and only resets the flag. For
            // example, typing "Ann3" filters to "Ann", and a 25-letter name is cut to its first 20
            // letters.
            if (!textbox.CharRemoved)
            {
                binding.UpdateSource();

                if (textNoMatch)
                {
                    textbox.CharRemoved = true;

                    // Keeps only ASCII letters, whitespace and hyphens, then puts the caret at the
                    // end, because replacing Text moves it.
                    textbox.Text = Regex.Replace(textbox.Text, "[^A-Za-z\\s\\-]", "");

                    textbox.Select(textbox.Text.Length, 0);
                }
                if (textbox.Text.Length > 20)
                {
                    textbox.CharRemoved = true;
                    textbox.Text = textbox.Text.Substring(0, 20);
                    textbox.Select(textbox.Text.Length, 0);
                }
            }
            else
            {
                textbox.CharRemoved = false;
            }

            // Runs on every pass, including the nested one, so the fullName display is refreshed
            // from its binding after each edit.
            fullName.GetBindingExpression(TextBlock.TextProperty).UpdateTarget();
        }

        private void firstName_LostFocus(object sender, RoutedEventArgs e)
        {
            var textbox = sender as cTextBox;
            // Surrounding whitespace is allowed while typing and removed only when focus leaves;
            // the trimmed value is then pushed to the source.
            textbox.Text = textbox.Text.Trim();
            var binding = textbox.GetBindingExpression(TextBox.TextProperty);

            binding.UpdateSource();
        }
        #endregion

        #region Last Name
        /// <summary>
        /// Same filtering and 20-character limit as firstName_TextChanged, applied to the last
        /// name.
        /// </summary>
        private void lastName_TextChanged(object sender, TextChangedEventArgs e)
        {
            var check = "^[A-Za-z\\s\\-]*$";

            var textbox = sender as cTextBox;
            var textNoMatch = !Regex.IsMatch(textbox.Text, check);

            var binding = textbox.GetBindingExpression(TextBox.TextProperty);

            if (!textbox.CharRemoved)
            {
                binding.UpdateSource();

                if (textNoMatch)
                {
                    textbox.CharRemoved = true;

                    textbox.Text = Regex.Replace(textbox.Text, "[^A-Za-z\\s\\-]", "");

                    textbox.Select(textbox.Text.Length, 0);
                }
                if (textbox.Text.Length > 20)
                {
                    textbox.CharRemoved = true;
                    textbox.Text = textbox.Text.Substring(0, 20);
                    textbox.Select(textbox.Text.Length, 0);
                }
            }
            else
            {
                textbox.CharRemoved = false;
            }

            fullName.GetBindingExpression(TextBlock.TextProperty).UpdateTarget();
        }

        private void lastName_LostFocus(object sender, RoutedEventArgs e)
        {
            var textbox = sender as cTextBox;
            textbox.Text = textbox.Text.Trim();
            var binding = textbox.GetBindingExpression(TextBox.TextProperty);
            binding.UpdateSource();
        }
        #endregion

        #region Email
        private void email_TextChanged(object sender, TextChangedEventArgs e)
        {
            var textbox = sender as cTextBox;
            var binding = textbox.GetBindingExpression(TextBox.TextProperty);

            if (!textbox.CharRemoved)
            {
                // Email is pushed to the source while typing only when the box becomes empty;
                // other values are pushed on LostFocus.
                if (textbox.Text.Length == 0)
                    binding.UpdateSource();

                // Input past 60 characters is cut back to 60 and the system beep is played.
                if (textbox.Text.Length > 60)
                {
                    textbox.CharRemoved = true;
                    textbox.Text = textbox.Text.Substring(0, 60);
                    textbox.Select(textbox.Text.Length, 0);
                    System.Media.SystemSounds.Beep.Play();
                }
            }
            else
            {
                textbox.CharRemoved = false;
            }

            // Once the box holds text again, any validation error left on the binding is cleared,
            // so an old error does not stay visible while the user corrects the address.
            if (binding.HasError && textbox.Text.Length > 0)
            {
                System.Windows.Controls.Validation.ClearInvalid(binding);
            }
        }

        private void email_LostFocus(object sender, RoutedEventArgs e)
        {
            var textbox = sender as cTextBox;
            textbox.Text = textbox.Text.Trim();
            var binding = textbox.GetBindingExpression(TextBox.TextProperty);
            binding.UpdateSource();
        }
        #endregion


        #region Password
        private void password_PasswordChanged(object sender, RoutedEventArgs e)
        {
            passwordChangeHelper(sender);
        }

        private void password_LostFocus(object sender, RoutedEventArgs e)
        {
            var password = sender as PasswordBox;
            var binding = password.GetBindingExpression(PasswordBoxAssistant.BoundPassword);
            if(binding != null)
                binding.UpdateSource();

            // After the password is pushed, the confirmation is emptied, so the user must retype
            // it to match the new value.
            ClearConfirmPasswordBox();
        }
        #endregion

        #region Confirm Password
        private void confirmPassword_PasswordChanged(object sender, RoutedEventArgs e)
        {
            passwordChangeHelper(sender);
        }

        private void confirmPassword_LostFocus(object sender, RoutedEventArgs e)
        {
            // The confirmation is only checked against the password when it loses focus.
            ValidateConfirmPassword();
        }
        #endregion
        
        #region Password Hint
        private void passwordHint_TextChanged(object sender, TextChangedEventArgs e)
        {
            var textbox = sender as cTextBox;
            var binding = textbox.GetBindingExpression(TextBox.TextProperty);

            if (!textbox.CharRemoved)
            {
                binding.UpdateSource();
                
                // The hint has no character filter, only the 20-character limit and the same
                // CharRemoved guard.
                if (textbox.Text.Length > 20)
                {
                    textbox.CharRemoved = true;
                    textbox.Text = textbox.Text.Substring(0, 20);
                    textbox.Select(textbox.Text.Length, 0);
                }
            }
            else
            {
                textbox.CharRemoved = false;
            }
        }

        private void passwordHint_LostFocus(object sender, RoutedEventArgs e)
        {
            var textbox = sender as cTextBox;
            textbox.Text = textbox.Text.Trim();
            var binding = textbox.GetBindingExpression(TextBox.TextProperty);
            binding.UpdateSource();
        }
        #endregion

        public void ValidateConfirmPassword()
        {
            // Sets ValidateConfirm on the bound User only while the confirmation is pushed, then
            // resets it. If the source is not a User, the value is pushed without the flag. In
            // both cases passwordChanged is cleared first, which lets Save_Helper succeed again.
            if (confirmPassword.IsLoaded)
            {
                passwordChanged = false;

                var cpasswordBoxBinding = confirmPassword.GetBindingExpression(PasswordBoxAssistant.BoundPassword);
                var user = cpasswordBoxBinding.ResolvedSource as User;
                if (user != null)
                {
                    user.ValidateConfirm = true;
                    if (cpasswordBoxBinding != null)
                        cpasswordBoxBinding.UpdateSource();

                    user.ValidateConfirm = false;
                }
                else if (cpasswordBoxBinding != null)
                {
                    cpasswordBoxBinding.UpdateSource();
                }
            }
        }

        public void ClearConfirmPasswordBox()
        {
            // The empty value is also pushed to the source, so the bound confirmation does not
            // keep the old text.
            confirmPassword.Password = string.Empty;
            var confirmpasswordBinding = confirmPassword.GetBindingExpression(PasswordBoxAssistant.BoundPassword);
            
            if (confirmpasswordBinding != null)
                confirmpasswordBinding.UpdateSource();
        }

        #region Helpers
        private void passwordChangeHelper(object sender)
        {
            // Acts only while the first password box has focus, even when the event comes from the
            // confirmation box, so passwordChanged follows edits to the password itself.
            if (password.IsLoaded && password.IsFocused)
            {
                passwordChanged = true;
                var p = sender as PasswordBox;
                var passBinding = p.GetBindingExpression(PasswordBoxAssistant.BoundPassword);
                
                if (!charRemoved)
                {
                    if (p.Password.Length > 20)
                    {
                        System.Media.SystemSounds.Beep.Play();
                        charRemoved = true;
                        // Passwords longer than 20 characters are cut to 20 with a beep. Setting
                        // Password raises PasswordChanged again, and charRemoved makes that nested
                        // call only reset the flag.
                        p.Password = p.Password.Substring(0, 20);
                        // PasswordBox has no public caret API, so its non-public Select method is
                        // called through reflection to put the caret at position 20 with nothing
                        // selected.
                        p.GetType().GetMethod("Select", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(p, new object[] { 20, 0 });
                        passBinding.UpdateSource();
                    }
                }
                else
                {
                    charRemoved = false;
                }
            }
        }
        public bool Save_Helper()
        {
            // True only if none of the five bindings reports an error, email, password, first
            // name, last name and hint are non-empty, the email matches the address pattern (local
            // part, "@", then dotted domain labels or a bracketed numeric form), and no password
            // edit is waiting for the confirmation to be validated.
            var ret = !email.GetBindingExpression(TextBox.TextProperty).HasError && System.Text.RegularExpressions.Regex.IsMatch(email.Text, @"^([\w-\.'!#$%&*/=+?^{|}~]+)@((\[[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\.)|(([\w-]+\.)+))([a-zA-Z]{2,}|[0-9]{1,3})(\]?)$") && !string.IsNullOrEmpty(email.Text)
              && !password.GetBindingExpression(PasswordBoxAssistant.BoundPassword).HasError && !string.IsNullOrEmpty(password.Password)
              && !confirmPassword.GetBindingExpression(PasswordBoxAssistant.BoundPassword).HasError && !firstName.GetBindingExpression(TextBox.TextProperty).HasError && !string.IsNullOrEmpty(firstName.Text) && !lastName.GetBindingExpression(TextBox.TextProperty).HasError
              && !string.IsNullOrEmpty(lastName.Text) && !passwordHint.GetBindingExpression(TextBox.TextProperty).HasError 
              && !string.IsNullOrEmpty(passwordHint.Text) && !passwordChanged;
            return ret;
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // Passes the link's absolute URI to Process.Start, and marks the event handled so the
            // control does not navigate on its own.
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            e.Handled = true;
        }

        
        #endregion


        #endregion
    }
}
