/*
 * Parses text into a WeekDays value for display and converts the chosen value back to its Int16
 * number, ignoring case in both directions.
 */
using System;
using System.Windows.Data;
using DataModels = Teltebex.PalSist.Business.Model;
namespace Teltebex.PalSist.UI.PalSist.Converters
{
    public class WeekDaysEnumConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var result = DataModels.WeekDays.None;
            // Empty text maps to None. A name that matches no member makes Enum.Parse throw.
            if (!string.IsNullOrEmpty(value.ToString()))
            {
                result = (DataModels.WeekDays)Enum.Parse(typeof(DataModels.WeekDays), value.ToString(), true);
            }

            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return (Int16)((DataModels.WeekDays)Enum.Parse(typeof(DataModels.WeekDays), value.ToString(), true));
        }
    }
}
