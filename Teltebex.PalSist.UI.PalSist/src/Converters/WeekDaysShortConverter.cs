/*
 * Shows a WeekDays value as its member name, one-way only. How None is shown depends on the
 * converter parameter.
 */
using System;
using System.Windows.Data;
using DataModels = Teltebex.PalSist.Business.Model;

namespace Teltebex.PalSist.UI.PalSist.Converters
{
    class WeekDaysShortConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var paramString = parameter as string;
            var result = string.Empty;

            if (!string.IsNullOrEmpty(value.ToString()))
            {
                // The value must be a boxed WeekDays. An empty string skips the cast and comes
                // back as an empty string.
                result = ((DataModels.WeekDays)value).ToString();
            }

            // None shows as blank unless a non-empty string parameter is given. In that case, the
            // text that EnumExtensions.Description returns for None is shown instead.
            if (result == DataModels.WeekDays.None.ToString())
            {
                if (string.IsNullOrEmpty(paramString))
                {
                    return string.Empty;
                }
                else
                {
                    return DataModels.EnumExtensions.Description(DataModels.WeekDays.None);
                }
            }
            else
            {
                return result;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
