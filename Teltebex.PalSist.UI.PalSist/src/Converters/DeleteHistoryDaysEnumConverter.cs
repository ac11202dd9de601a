/*
 * Turns text into a DeleteHistoryDays value for display and turns the chosen value back into its
 * int. Both directions use Enum.Parse, which ignores case.
 */
using System;
using System.Windows.Data;
using DataModels = Teltebex.PalSist.Business.Model;

namespace Teltebex.PalSist.UI.PalSist.Converters
{
    public class DeleteHistoryDaysEnumConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            DataModels.DeleteHistoryDays result = DataModels.DeleteHistoryDays.None;
            // An empty string gives None. A name that matches no member makes Enum.Parse throw,
            // while a numeric string is accepted as it is.
            if (!string.IsNullOrEmpty(value.ToString()))
            {
                result = (Business.Model.DeleteHistoryDays)Enum.Parse(typeof(Business.Model.DeleteHistoryDays), value.ToString(), true);
            }
            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return (int)((Business.Model.DeleteHistoryDays)Enum.Parse(typeof(Business.Model.DeleteHistoryDays), value.ToString(), true));
        }
    }
}
