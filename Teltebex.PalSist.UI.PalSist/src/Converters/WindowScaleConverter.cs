/*
 * Turns a scale factor into a percentage for an input control and back: 1.25 becomes 125, and 125
 * becomes 1.25m.
 */
using System;
using System.Windows.Data;

namespace Teltebex.PalSist.UI.PalSist.Converters
{
    public class WindowScaleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            decimal result = 1;
            if (value != null)
            {
                // Null gives 1, unscaled. ChangeType then converts to the target type, unwrapping
                // a nullable target first, so an int target receives a rounded whole number.
                result = System.Convert.ToDecimal(value) * 100;
            }
            // A percentage up-down takes a whole number.
            return System.Convert.ChangeType(result, Nullable.GetUnderlyingType(targetType) ?? targetType);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            decimal result = 1;
            if (value != null)
            {
                result = System.Convert.ToDecimal(value) / 100;
            }
            return result;
        }
    }
}
