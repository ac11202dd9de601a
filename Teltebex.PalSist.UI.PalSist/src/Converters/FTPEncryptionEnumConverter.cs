/*
 * Maps text to an FTPEncryption value for the view and maps the chosen value back to its Int16
 * number. Names are parsed ignoring case in both directions.
 */
using System;
using System.Windows.Data;
using DataModels = Teltebex.PalSist.Business.Model;

namespace Teltebex.PalSist.UI.PalSist.Converters
{
    public class FTPEncryptionEnumConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var result = DataModels.FTPEncryption.Explicit;
            // Empty text falls back to Explicit. An unknown name makes Enum.Parse throw, while a
            // numeric string is taken as the member's value.
            if (!string.IsNullOrEmpty(value.ToString()))
            {
                result = (DataModels.FTPEncryption)Enum.Parse(typeof(DataModels.FTPEncryption), value.ToString(), true);
            }

            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return (Int16)((DataModels.FTPEncryption)Enum.Parse(typeof(DataModels.FTPEncryption), value.ToString(), true));
        }
    }
}
