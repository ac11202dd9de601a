/*
 * Code-behind for a wizard page that takes a receipt date, a rollKarteDossierNumber value and a
 * trailer ID. The date and trailer ID are bound fields whose validation is pushed from here.
 * Losing focus on either field commits it and, when it is valid, re-validates the other. The
 * trailer ID is also cleaned and capped as it is typed. Load-time logic sets the first focus and
 * can show the empty trailer ID's error at once.
 */
namespace Teltebex.PalSist.UI.PalSist.Forms.ManifestWizard
{
    using Teltebex.PalSist.Business.Model;
    using Teltebex.PalSist.Business.Services;
    using Teltebex.PalSist.UI.PalSist.Properties;
    using Teltebex.PalSist.UI.PalSist.CustomClasses;
    using System;
    using System.Data;
    using System.Linq;
    using System.ServiceModel;
    using System.Media;
    using System.Text.RegularExpressions;
    using System.Timers;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Data;
    using System.Windows.Input;
    using Teltebex.PalSist.UI.PalSist.Validation;

    public partial class ManifestWizardPage2 : System.Windows.Controls.Page
    {
        public ManifestWizardPage2()
        {
            this.InitializeComponent();
        }

        private void Page_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // Focus goes to the dossier field only when a date is already set and
            // Wiz1RollKarteDossierNumber is on; with a date but the setting off, nothing here
            // moves focus.
            if (this.receiptDate.SelectedDate != null)
            {
                if (Settings.Default.Wiz1RollKarteDossierNumber)
                {
                    this.rollKarteDossierNumber.Focus();
                    Keyboard.Focus(this.rollKarteDossierNumber);
                }
            }
            else
            {
                this.receiptDate.Focus();
                Keyboard.Focus(this.receiptDate);
            }

            // Puts the caret after any existing trailer ID text.
            this.trailerID.Select(this.trailerID.Text.Length, 0);
            // Pushing the empty value to the source runs its validation now, so the error shows
            // before the user types, unless HideInitialErrors is set.
            if (!Settings.Default.HideInitialErrors && string.IsNullOrEmpty(this.trailerID.Text.ToString()))
            {
                this.trailerID.GetBindingExpression(System.Windows.Controls.TextBox.TextProperty).UpdateSource();
            }
        }

        private void receiptDate_Loaded(object sender, RoutedEventArgs e)
        {
            cDatePicker cDatePicker = sender as cDatePicker;
            if (cDatePicker == null) return;

            // Disable past dates
            cDatePicker.DisplayDateStart = DateTime.Today;

            // The watermark lives inside the DatePickerTextBox template; each lookup returns
            // quietly when a part is not found, leaving the default watermark.
            var textBox = VisualTreeHelpers.FindChild<DatePickerTextBox>(cDatePicker);
            if (textBox == null) return;

            ContentControl watermarkControl = textBox.Template.FindName("PART_Watermark", textBox) as ContentControl;
            if (watermarkControl == null) return;

            watermarkControl.Content = "Click icon->";
        }

        private void receiptDate_LostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            var datePicker = sender as DatePicker;

            // Commits the date first; the trailer ID is re-validated only when the date passes, so
            // its validation runs again against the committed date.
            BindingExpression dateBindingExpression = datePicker.GetBindingExpression(DatePicker.SelectedDateProperty);
            dateBindingExpression.UpdateSource();

            if (!dateBindingExpression.HasError)
            {
                BindingExpression trailerIdBindingExpression = this.trailerID.GetBindingExpression(TextBox.TextProperty);
                trailerIdBindingExpression.UpdateSource();
            }
        }

        private void trailerID_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Only letters, digits and hyphens are allowed; an empty string matches.
            string pattern = @"^[A-Za-z0-9-]*$";
            cTextBox textBox = sender as cTextBox;
            bool hasSpecialChars = !System.Text.RegularExpressions.Regex.IsMatch(textBox.Text, pattern);
            BindingExpression textBindingExpression = textBox.GetBindingExpression(TextBox.TextProperty);

            // Setting Text below raises TextChanged again; CharRemoved marks that re-entry, so it
            // only resets the flag instead of validating and editing a second time. The source was
            // updated before the cleanup, so the cleaned text reaches it on the next update, for
            // example on LostFocus.
            if (textBox.CharRemoved == false)
            {
                textBindingExpression.UpdateSource();

                // Stripping comes before the length cap: "AB#12" becomes "AB12". A text that has a
                // bad character and is also over 20 characters is stripped now and cut only on a
                // later change.
                if (hasSpecialChars)
                {
                    textBox.CharRemoved = true;
                    textBox.Text = System.Text.RegularExpressions.Regex.Replace(textBox.Text, @"[^A-Za-z0-9-]", "");
                    textBox.Select(textBox.Text.Length, 0);
                }
                else if (textBox.Text.Length > 20)
                {
                    // A 21-character entry keeps its first 20 characters; after each rewrite the
                    // caret is moved to the end.
                    textBox.CharRemoved = true;
                    textBox.Text = textBox.Text.Substring(0, 20);
                    textBox.Select(textBox.Text.Length, 0);
                }
            }
            else
            {
                textBox.CharRemoved = false;
            }
        }

        private void trailerID_LostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            cTextBox cTextBox = sender as cTextBox;

            BindingExpression trailerIdBindingExpression = cTextBox.GetBindingExpression(TextBox.TextProperty);
            trailerIdBindingExpression.UpdateSource();

            // Mirrors receiptDate_LostFocus: the date is re-validated only after a valid trailer
            // ID is committed.
            if (!trailerIdBindingExpression.HasError)
            {
                BindingExpression dateBindingExpression = this.receiptDate.GetBindingExpression(DatePicker.SelectedDateProperty);
                dateBindingExpression.UpdateSource();
            }
        }

        private void trailerID_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Return)
            {
                // Marking Return handled stops its default handling, so focus moves only through
                // the code below.
                e.Handled = true;

                // Always update the Binding
                cTextBox textBox = sender as cTextBox;
                BindingExpression trailerIdBindingExpression = textBox.GetBindingExpression(TextBox.TextProperty);
                trailerIdBindingExpression.UpdateSource();

                // Stay on the field when the Manifest already exists or the Trailer ID is too long.
                if (trailerIdBindingExpression.ValidationErrors != null &&
                    (trailerIdBindingExpression.ValidationErrors.Where(er => er.ErrorContent.ToString().Contains("Manifest already exists.")).Any() ||
                    trailerIdBindingExpression.ValidationErrors.Where(er => er.ErrorContent.ToString() == "20 characters max.").Any()))
                {
                    return;
                }

                // Go to the Next item
                FrameworkElement keyboardFocus = e.OriginalSource as FrameworkElement;
                // Any other error, or none, lets Return advance to the next control.
                keyboardFocus.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            }
            else if (e.Key == System.Windows.Input.Key.Down)
            {
                // Down and Up move focus to the next or previous control without marking the key
                // handled.
                FrameworkElement keyboardFocus = e.OriginalSource as FrameworkElement;
                keyboardFocus.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            }
            else if (e.Key == System.Windows.Input.Key.Up)
            {
                FrameworkElement keyboardFocus = e.OriginalSource as FrameworkElement;
                keyboardFocus.MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
            }
        }
    }
}
