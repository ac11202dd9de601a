/*
 * Converts between a stored service status and the ServiceStatus enum for a WPF binding. Convert
 * parses the bound value's text into the enum, and ConvertBack parses the edited text back and
 * narrows the enum to a 16-bit number.
 */
using System;
using System.Windows.Data;
using DataModels = Teltebex.PalSist.Business.Model;

namespace Teltebex.PalSist.UI.PalSist.Converters
{
    /// <summary>
    /// Empty text gives NotProcessed; null throws on ToString. ConvertBack returns Int16.
    /// </summary>
    class ServiceStatusEnumConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var result = DataModels.ServiceStatus.NotProcessed;
            if (!string.IsNullOrEmpty(value.ToString()))
            {
                // Enum.Parse accepts a member name in any case or a numeric string, so both
                // "processed" and "1" parse.
                result = (DataModels.ServiceStatus)Enum.Parse(typeof(DataModels.ServiceStatus), value.ToString(), true);
            }

            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Text that is neither a member name nor a number throws ArgumentException instead of
            // falling back to a default.
            return (Int16)((DataModels.ServiceStatus)Enum.Parse(typeof(DataModels.ServiceStatus), value.ToString(), true));
        }
    }
}
