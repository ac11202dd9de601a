/*
 * Shrinks a bound height by a fixed amount passed as the converter parameter. Binding is one-way
 * only, because ConvertBack throws.
 */
using System;
using System.Windows.Data;
using DataModels = Teltebex.PalSist.Business.Model;

namespace Teltebex.PalSist.UI.PalSist.Converters
{
    class DataGridHeightConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var height = 0.0;
            var paramValue = 0;

            if (value != null)
            {
                height = (double)value;
                // A zero height is returned unchanged, so the result never goes below zero from
                // zero. Otherwise a whole-number parameter is subtracted: 500.0 with "30" gives
                // 470.0, and a non-numeric parameter leaves the height as it was.
                if (height != 0.0 && int.TryParse(parameter.ToString(), out paramValue))
                {
                    height -= paramValue;
                }
            }

            return height;
        }

        public object ConvertBack(object value, Type targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException("Cannot convert back");
        }
    }
}
