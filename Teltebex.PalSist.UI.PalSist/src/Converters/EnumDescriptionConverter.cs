using System;
using System.Windows.Data;
using DataModels = Teltebex.PalSist.Business.Model;

namespace Teltebex.PalSist.UI.PalSist.Converters
{
    /// <summary>
    /// One-way converter that shows the Description attribute text of an enum value.
    /// </summary>
    public class EnumDescriptionConverter : IValueConverter
    {
        /// <summary>
        /// Gets the description of inout value of Enumeration type.
        /// </summary>
        /// <param name="enumObj">Enumeration value.</param>
        /// <returns>Display text of placed enum.</returns>
        private string GetEnumDescription(System.Enum enumObj)
        {
            if (enumObj != null)
            {
                System.Reflection.FieldInfo fieldInfo = enumObj.GetType().GetField(enumObj.ToString());
                // Reads the first DescriptionAttribute; a member without one gives an empty string.
                object[] attribArray = fieldInfo.GetCustomAttributes(typeof(System.ComponentModel.DescriptionAttribute), false);

                if (attribArray.Length == 0)
                {
                    return string.Empty;
                }
                else
                {
                    System.ComponentModel.DescriptionAttribute attrib =
                             attribArray[0] as System.ComponentModel.DescriptionAttribute;
                    return attrib.Description;
                }
            }
            else
            {
                return string.Empty;
            }
        }

        #region IValueConverter Members

        /// <summary>
        /// Convert to Descriptions
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        object IValueConverter.Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            System.Enum myEnum = null;
            if (value != null)
            {
                // A value that is not an enum becomes null here and yields an empty string.
                myEnum = value as System.Enum;
                string description = GetEnumDescription(myEnum);
                return description;
            }
            else
            {
                return myEnum;
            }

        }

        /// <summary>
        /// Convert to Enums
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        object IValueConverter.ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Ignores the edited value, so a two-way binding would write an empty string back.
            return string.Empty;
        }

        #endregion
    }
}
