/*
 * Gives any enum value a readable label: the text of its field's Description attribute when one is
 * present, otherwise the value's own name.
 */
using System;

namespace Teltebex.PalSist.Business.Model
{
    public static class EnumExtensions
    {
        public static string Description(this Enum enumValue)
        {
            var type = enumValue.GetType();
            var memInfo = type.GetField(enumValue.ToString());
            // An undeclared number or a combination of flags has no single matching field, so its
            // ToString text is returned instead.
            if (memInfo == null)
                return enumValue.ToString();
            var attributes = memInfo.GetCustomAttributes(typeof(System.ComponentModel.DescriptionAttribute), false);
            return attributes.Length > 0
              ? ((System.ComponentModel.DescriptionAttribute)attributes[0]).Description
              : enumValue.ToString();
        }
    }
}
