/*
 * Scales a stored decimal down by 100 for display and reads typed text back as a decimal, with
 * trailing percent signs removed.
 */
using System;
using System.Windows.Data;
using DataModels = Teltebex.PalSist.Business.Model;

namespace Teltebex.PalSist.UI.PalSist.Converters
{
    class PercentageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var result = 0.0M;
            // The value must be a boxed decimal. Null and zero both give 0, and 15 becomes 0.15.
            if (value != null && (decimal)value != 0M)
            {
                result = (decimal)value / 100M;
            }

            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var toDecimal = value.ToString();

            if (string.IsNullOrWhiteSpace(toDecimal)) return null;

            // TrimEnd strips any run of the culture's percent-symbol characters, so "15%" and
            // "15%%" both parse to 15. Blank input gives null, and text that still fails to parse
            // is returned unchanged.
            toDecimal = toDecimal.TrimEnd(culture.NumberFormat.PercentSymbol.ToCharArray());

            decimal dvalue;
            if (decimal.TryParse(toDecimal, out dvalue))
            {
                return dvalue;
            }
            
            return value;
        }
    }
}
