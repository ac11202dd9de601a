/*
 * Maps text to an FTPFileProtocol value for display and maps the selected value back to its Int16
 * number. Enum.Parse ignores case in both directions.
 */
using System;
using System.Windows.Data;
using DataModels = Teltebex.PalSist.Business.Model;

namespace Teltebex.PalSist.UI.PalSist.Converters
{
    public class FTPFileProtocolEnumConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var result = DataModels.FTPFileProtocol.FTP;

            // Empty text gives FTP. Because case is ignored, "ftp" and "FTP" both parse to the
            // same member, and an unknown name throws.
            if (!string.IsNullOrEmpty(value.ToString()))
            {
                result = (DataModels.FTPFileProtocol)Enum.Parse(typeof(DataModels.FTPFileProtocol), value.ToString(), true);
            }

            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return (Int16)((DataModels.FTPFileProtocol)Enum.Parse(typeof(DataModels.FTPFileProtocol), value.ToString(), true));
        }
    }
}
