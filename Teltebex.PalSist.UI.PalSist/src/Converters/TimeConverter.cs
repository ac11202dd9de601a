/*
 * Converts a count of seconds to a four-digit hour-and-minute string and back. For example, 30600
 * shows as "0830", and "0830" returns 30600.
 */
using System;
using System.Windows.Data;

namespace Teltebex.PalSist.UI.PalSist.Converters
{
    public class TimeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only positive values produce text; null, zero and negative values give an empty
            // string. Hours is the hour-of-day part and seconds are dropped, so 3725 gives "0102"
            // and 90000 gives "0100".
            TimeSpan t = new TimeSpan(0, 0, value != null ? (int)value : 0);
            string result = string.Empty;
            if (value != null)
            {
                if ((int)value > 0) result = t.Hours.ToString("0#") + t.Minutes.ToString("0#");
            }
            
            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            int result = 0;
            // Needs at least four leading digits, and characters after the fourth are ignored.
            // Shorter or non-numeric text returns 0.
            if (value.ToString().Length > 3 && int.TryParse(value.ToString().Substring(0, 4), out result))
            {
                var hour = System.Convert.ToInt32(value.ToString().Substring(0, 2));
                var minute = System.Convert.ToInt32(value.ToString().Substring(2, 2));
                // An hour above 23 or a minute above 59 resets both to zero, so "2460" and "0875"
                // both return 0.
                if (hour > 23)
                {
                    hour = 0;
                    minute = 0;
                }
                if (minute > 59)
                {
                    minute = 0;
                    hour = 0;
                }
                var t = new TimeSpan(hour, minute, 0);
                return (int)t.TotalSeconds;
            }
            else
            {
                return result;
            }
        }
    }
}
