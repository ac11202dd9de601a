/*
 * Code-behind for a wizard page that, on load, defaults the arrival date to today, limits the
 * calendar to recent days, puts the cursor at the end of the arrival time box and can force that
 * box's validation to run at once.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Teltebex.PalSist.UI.PalSist.CustomClasses;

namespace Teltebex.PalSist.UI.PalSist.Forms.InboundReceiptWizard
{
    /// <summary>
    /// Interaction logic for InboundReceiptWizardPage4.xaml
    /// </summary>
    public partial class InboundReceiptWizardPage4 : Page
    {
        public InboundReceiptWizardPage4()
        {
            InitializeComponent();
        }

        private void arrivalDate_Loaded(object sender, RoutedEventArgs e)
        {
            var datepicker = sender as DatePicker;

            if (datepicker == null) return;

            // Calendar navigation starts five days back: opened on the 10th, the earliest shown
            // day is the 5th.
            datepicker.DisplayDateStart = DateTime.Today.AddDays(-5);

            var datepickerTextBox = VisualTreeHelpers.FindChild<System.Windows.Controls.Primitives.DatePickerTextBox>(datepicker);

            if (datepickerTextBox == null) return;

            var watermark = datepickerTextBox.Template.FindName("PART_Watermark", datepickerTextBox) as ContentControl;

            if (watermark == null) return;

            watermark.Content = "Click icon->";
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            arrivalDate.SelectedDate = DateTime.Today;


            arrivalTime.Focus();
            arrivalTime.Select(arrivalTime.Text.Length, 0);

            if (!Properties.Settings.Default.HideInitialErrors && String.IsNullOrEmpty(arrivalTime.Text.ToString())) //triggers the error provider
            {
                // Pushing the empty text to its source runs the binding's validation now, so the
                // missing time is flagged before the user types.
                var bindingExpr = arrivalTime.GetBindingExpression(System.Windows.Controls.TextBox.TextProperty);
                bindingExpr.UpdateSource();
            }
        }
    }
}
