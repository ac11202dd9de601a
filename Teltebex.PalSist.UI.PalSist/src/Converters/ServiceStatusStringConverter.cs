/*
 * Parses a status string into a ServiceStatus value for display and hands back the value's text
 * when converting back.
 */
using System;
using System.Windows.Data;
using DataModels = Teltebex.PalSist.Business.Model;

namespace Teltebex.PalSist.UI.PalSist.Converters
{
    public class ServiceStatusStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var result = DataModels.ServiceStatus.NotProcessed;
            // Null or empty input shows as NotProcessed. Other text must be a member name or a
            // number, with case ignored, or Enum.Parse throws.
            if (value != null && !string.IsNullOrEmpty(value.ToString()))
            {
                result = (DataModels.ServiceStatus)Enum.Parse(typeof(DataModels.ServiceStatus), value.ToString(), true);
            }

            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string result = value.ToString();
            return result;
        }
    }
}
