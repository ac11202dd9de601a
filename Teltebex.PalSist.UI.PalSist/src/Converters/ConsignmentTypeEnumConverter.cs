/*
 * Converts between ConsignmentType values and text for WPF bindings. Convert parses text into the
 * enum, and ConvertBack turns the enum back into its number as an Int16.
 */
using System;
using System.Windows.Data;
using DataModels = Teltebex.PalSist.Business.Model;

namespace Teltebex.PalSist.UI.PalSist.Converters
{
    class ConsignmentTypeEnumConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Null or empty input gives Collect. Other text is parsed ignoring case and may be a
            // member name or a number.
            DataModels.ConsignmentType result = DataModels.ConsignmentType.Collect;
            if (value != null && !string.IsNullOrEmpty(value.ToString()))
            {
                result = (DataModels.ConsignmentType)Enum.Parse(typeof(DataModels.ConsignmentType), value.ToString(), true);
            }
            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return (Int16)((DataModels.ConsignmentType)Enum.Parse(typeof(DataModels.ConsignmentType), value.ToString(), true));
        }
    }
}
