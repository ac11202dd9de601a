/*
 * Edits an account's POD settings. Check boxes enable or disable the inputs that depend on them,
 * and text handlers filter or cap what the user types before pushing it to the bound source. The
 * POD folder box keeps only letters, digits, percent and hyphen, and the email box is capped at 60
 * characters. FTP upload is enabled only when an enclosing AccountsPage reports its FTP settings
 * as verified. A caller pushes the depot and hub values with Update_Bindings and reads Save_Helper
 * to learn whether the email, depot and hub bindings are free of validation errors.
 */
using Teltebex.PalSist.UI.PalSist.CustomClasses;
using System.Text.RegularExpressions;
using System.Windows.Data;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Input;
using System.Media;
using Teltebex.PalSist.UI.PalSist.Forms.CombinedWizard;

namespace Teltebex.PalSist.UI.PalSist.UserControls.PODSist
{
    /// <summary>
    /// Interaction logic for PODSistEdit.xaml
    /// </summary>
    public partial class PODSistEdit : System.Windows.Controls.UserControl
    {

        public PODSistEdit()
        {
            InitializeComponent();
        }

        /// <summary>
        /// FindAncestor walks up from this control, so the FTP check can only find its page once
        /// the control has been loaded into the page's tree.
        /// </summary>
        private void UserControl_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            fTPUploadEnable();
        }

        /// <summary>
        /// Enables the folder box and the two include options that depend on POD delivery, and the
        /// Unchecked handler below disables the same three.
        /// </summary>
        private void pODDelivery_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            pODFolder.IsEnabled = true;
            includeManifestFolder.IsEnabled = true;
            includePODNotFound.IsEnabled = true;
        }


        private void pODDelivery_Unchecked(object sender, System.Windows.RoutedEventArgs e)
        {
            pODFolder.IsEnabled = false;
            includeManifestFolder.IsEnabled = false;
            includePODNotFound.IsEnabled = false;
        }

        private void pODFolder_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            cTextBox _textBox = sender as cTextBox;
            // IsTextAllowed is true when the text holds at least one character outside letters,
            // digits, percent and hyphen, and true selects the stripping branch; an empty box
            // matches the pattern and is pushed to the source.
            bool IsTextAllowed = !Regex.IsMatch(_textBox.Text, "^[A-Za-z\\d\\%\\-]*$");
            BindingExpression _bindingExpression = _textBox.GetBindingExpression(System.Windows.Controls.TextBox.TextProperty);

            // Setting Text below raises TextChanged again, and CharRemoved marks that echo so it
            // is skipped once and the flag is reset.
            if (_textBox.CharRemoved == false)
            {
                if (IsTextAllowed) 
                {
                    _textBox.CharRemoved = true;
                    // For example, typing "AB#1" leaves "AB1", with the caret at the end and a
                    // beep for the dropped character.
                    _textBox.Text = Regex.Replace(_textBox.Text, @"[^A-Za-z\d\%\-]", "");
                    _textBox.Select(_textBox.Text.Length, 0);
                    SystemSounds.Beep.Play();
                }
                else
                {
                    _bindingExpression.UpdateSource();
                }
            }
            else
            {
                _textBox.CharRemoved = false;
            }
        }

        private void pODFolder_LostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            cTextBox _textBox = sender as cTextBox;
            _textBox.Text = _textBox.Text.Trim();
            BindingExpression _bindingExpression = _textBox.GetBindingExpression(System.Windows.Controls.TextBox.TextProperty);
            _bindingExpression.UpdateSource();
        }

        private void pODTrackingEmail_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            pODSistEmail.IsEnabled = true;
            cCTrackingEmail.IsEnabled = true;
            emailValidator.EmailTracking = pODTrackingEmail.IsChecked.Value;
            BindingExpression _bindingExpression = pODSistEmail.GetBindingExpression(System.Windows.Controls.TextBox.TextProperty);
            Keyboard.Focus(pODSistEmail);
            pODSistEmail.Focus();
        }

        private void pODTrackingEmail_Unchecked(object sender, System.Windows.RoutedEventArgs e)
        {
            pODSistEmail.IsEnabled = false;
            cCTrackingEmail.IsEnabled = false;
            // After disabling, the email text is pushed again so its binding is re-validated with
            // tracking email now off.
            emailValidator.EmailTracking = pODTrackingEmail.IsChecked.Value;
            BindingExpression _bindingExpression = pODSistEmail.GetBindingExpression(System.Windows.Controls.TextBox.TextProperty);
            _bindingExpression.UpdateSource();
        }

        private void pODSistEmail_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            emailValidator.EmailTracking = pODTrackingEmail.IsChecked.Value;
            cTextBox _textBox = sender as cTextBox;
            BindingExpression _bindingExpression = _textBox.GetBindingExpression(System.Windows.Controls.TextBox.TextProperty);
            if (_textBox.CharRemoved == false)
            {
                // This handler pushes only an emptied box, and the trimmed text is pushed from
                // LostFocus.
                if (_textBox.Text.Length == 0)
                {
                    _bindingExpression.UpdateSource();
                }
                // Pasting 65 characters keeps the first 60, puts the caret at the end and beeps;
                // the echo TextChanged is then skipped through CharRemoved.
                if (_textBox.Text.Length > 60)
                {
                    _textBox.CharRemoved = true;
                    _textBox.Text = _textBox.Text.Substring(0, 60);
                    _textBox.Select(_textBox.Text.Length, 0);
                    SystemSounds.Beep.Play();
                }
            }
            else
            {
                _textBox.CharRemoved = false;
            }
            // Any error left on the binding is cleared once the box holds text, and validation
            // runs again at the next push to the source.
            if (_bindingExpression.HasError && _textBox.Text.Length > 0)
            {
                System.Windows.Controls.Validation.ClearInvalid(_bindingExpression);
            }
        }

        private void pODSistEmail_LostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            emailValidator.EmailTracking = pODTrackingEmail.IsChecked.Value;
            cTextBox _textBox = sender as cTextBox;
            _textBox.Text = _textBox.Text.Trim();
            BindingExpression _bindingExpression = _textBox.GetBindingExpression(System.Windows.Controls.TextBox.TextProperty);
                
            _bindingExpression.UpdateSource();
        }

        private void tracking_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            fTPUploadEnable();
        }

        private void tracking_Unchecked(object sender, System.Windows.RoutedEventArgs e)
        {
            // Unchecking always disables upload, while checking re-runs the FTP verification test
            // instead of enabling outright.
            fTPUpload.IsEnabled = false;
        }

        private void fTPUploadEnable()
        {
            AccountsPage _accountPage = VisualTreeHelpers.FindAncestor<AccountsPage>(this);
            // Outside an AccountsPage, or while that page's FTP verified box is unchecked, upload
            // stays disabled.
            if (_accountPage != null && _accountPage.fTPEdit.fTPVerified.IsChecked.Value == true)
            {
                fTPUpload.IsEnabled = true;
            }
            else
            {
                fTPUpload.IsEnabled = false;
            }
        }

        /// <summary>
        /// True only when none of the three bindings reports an error; it pushes nothing itself, so
        /// the result reflects the last push to each source.
        /// </summary>
        public bool Save_Helper()
        {
            return pODSistEmail.GetBindingExpression(System.Windows.Controls.TextBox.TextProperty).HasError == false &&
                depotNumber.GetBindingExpression(Xceed.Wpf.Toolkit.Primitives.UpDownBase<int?>.ValueProperty).HasError == false &&
                hubNumber.GetBindingExpression(Xceed.Wpf.Toolkit.Primitives.UpDownBase<int?>.ValueProperty).HasError == false;
        }

        /// <summary>
        /// Pushing runs the depot and hub binding validation, which updates the HasError values
        /// that Save_Helper reads.
        /// </summary>
        public void Update_Bindings()
        {
            depotNumber.GetBindingExpression(Xceed.Wpf.Toolkit.Primitives.UpDownBase<int?>.ValueProperty).UpdateSource();
            hubNumber.GetBindingExpression(Xceed.Wpf.Toolkit.Primitives.UpDownBase<int?>.ValueProperty).UpdateSource();
        }

    }
}
