/*
 * Maps a stored region value to the Region enum for a WPF binding and back. Convert parses the
 * bound text, and ConvertBack parses the edited text and narrows the enum to Int16.
 */
using System;
using System.Windows.Data;
using DataModels = Teltebex.PalSist.Business.Model;

namespace Teltebex.PalSist.UI.PalSist.Converters
{
    /// <summary>
    /// Null or empty gives Domestic; matching is case-insensitive by name or number.
    /// </summary>
    class ServiceStatusRegionEnumConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            DataModels.Region result = DataModels.Region.Domestic;
            // The null test comes first so that ToString is never called on a missing value.
            if (value != null && !string.IsNullOrEmpty(value.ToString()))
            {
                result = (DataModels.Region)Enum.Parse(typeof(DataModels.Region), value.ToString(), true);
            }
            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Unlike Convert, this has no null check, so a null value throws on ToString.
            return (Int16)((DataModels.Region)Enum.Parse(typeof(DataModels.Region), value.ToString(), true));
        }
    }
}
