/*
 * Keeps a delivery date on weekdays from tomorrow onward and sets up its time box. When the date
 * picker loads, a selection earlier than the next weekday after today is raised to it, earlier
 * days are hidden, and the watermark text is set. Any weekend picked later is moved to the
 * following Monday. When the HideInitialErrors setting is off, both loaded handlers push an empty
 * value to the binding source so its validation runs at once.
 */
using Teltebex.PalSist.UI.PalSist.Validation;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Teltebex.PalSist.UI.PalSist.UserControls
{
    /// <summary>
    /// Interaction logic for TimedDelivery.xaml
    /// </summary>
    public partial class TimedDelivery : UserControl
    {
        public TimedDelivery()
        {
            InitializeComponent();
            // delTime exists only after InitializeComponent, so the flag is set here.
            delTime.DeliveryTime = true;
        }

        private void delDate_Loaded(object sender, RoutedEventArgs e)
        {
            var control = sender as CustomClasses.cDatePicker;
            if (control == null)
            {
                return;
            }

            // Today with the time removed, so comparisons are by day; on a Friday, tomorrow is
            // Saturday and onlyWeekDays returns Monday.
            DateTime NOW = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
            DateTime? newDayOfWeek = onlyWeekDays(NOW.AddDays(1));
            // A null SelectedDate compares false, so an empty picker stays empty.
            if (control.SelectedDate < newDayOfWeek)
            {
                control.SelectedDate = newDayOfWeek;
            }
            control.DisplayDateStart = newDayOfWeek;

            // Find the text box in the template that holds the watermark
            var datePickerTextBox = VisualTreeHelpers.FindChild<DatePickerTextBox>(control);
            if (datePickerTextBox == null)
            {
                return;
            }
            var watermark = datePickerTextBox.Template.FindName("PART_Watermark", datePickerTextBox) as ContentControl;
            if (watermark == null)
            {
                return;
            }

            watermark.Content = "Click icon->";
            if (!PalSist.Properties.Settings.Default.HideInitialErrors && control.SelectedDate == null)
            {
                var b = control.GetBindingExpression(DatePicker.SelectedDateProperty);
                b.UpdateSource();
            }
        }

        private void delTime_Loaded(object sender, RoutedEventArgs e)
        {
            if (!PalSist.Properties.Settings.Default.HideInitialErrors && string.IsNullOrEmpty(delTime.Text.ToString()))
            {
                var control = sender as CustomClasses.cTimeBox;
                var b = control.GetBindingExpression(TextBox.TextProperty);
                b.UpdateSource();
            }
        }

        //Made this because the Business rules! could not be used in xaml to restrict dates to work dates only
        private void delDate_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            var control = sender as CustomClasses.cDatePicker;
            if (control == null)
            {
                return;
            }

            if (control.SelectedDate.HasValue)
            {
                if (control.SelectedDate.Value.DayOfWeek == DayOfWeek.Saturday || control.SelectedDate.Value.DayOfWeek == DayOfWeek.Sunday)
                {
                    // This assignment raises the event again, but the new date is a weekday, so
                    // the second call changes nothing.
                    control.SelectedDate = onlyWeekDays(control.SelectedDate);
                }
            }
        }

        private DateTime? onlyWeekDays(DateTime? newDayOfWeek)
        {
            // The loop runs at most twice (Saturday, Sunday, Monday); both callers pass a non-null
            // date, since Value would throw on null.
            while (newDayOfWeek.Value.DayOfWeek == DayOfWeek.Saturday || newDayOfWeek.Value.DayOfWeek == DayOfWeek.Sunday)
            {
                newDayOfWeek = newDayOfWeek.Value.AddDays(1);
            }
            return newDayOfWeek;
        }
    }
}
