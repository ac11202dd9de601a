using System;
using System.Windows.Data;
using DataModels = Teltebex.PalSist.Business.Model;

namespace Teltebex.PalSist.UI.PalSist.Converters
{
    /// <summary>
    /// Shows a stored address type by its AddressType name, the form AddressConfig reads back.
    /// ConvertBack returns Int16.
    /// </summary>
    class AddressTypeEnumConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return ((DataModels.AddressType)System.Convert.ToInt16(value)).ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return (Int16)((DataModels.AddressType)Enum.Parse(typeof(DataModels.AddressType), value.ToString(), true));
        }
    }
}
