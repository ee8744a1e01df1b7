/*
 * Maps an enum value to the text of its EnumMember attribute, or to its plain name when there is
 * none.
 */
using System;
using System.Reflection;
using System.Runtime.Serialization;

namespace LanvaRen.UEM.DeviceSampling.Models
{
    public static class EnumExtensions
    {
        public static string GetEnumMemberValue(this Enum enumValue)
        {
            FieldInfo field = enumValue.GetType().GetField(enumValue.ToString());
            // Combined flag values or undefined numbers format as text that names no field, so the
            // plain name is returned instead.
            if (field == null)
            {
                return enumValue.ToString();
            }

            return field.GetCustomAttribute<EnumMemberAttribute>(false)?.Value ?? enumValue.ToString();
        }
    }
}
