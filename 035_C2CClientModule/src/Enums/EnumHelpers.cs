/*
 * Extension that turns an enum value into the text of its Description attribute, falling back to
 * the value's own name.
 */
using System;
using System.Linq;
using System.Reflection;

namespace C2CClientModule.Enums
{
    public static class EnumHelpers
    {
        public static string GetDisplayName(this Enum enumValue)
        {
            var enumType = enumValue.GetType();
            // Finds the member by the value's ToString name and keeps only a field of the enum's
            // own type. An undefined number or a combined flags value matches no field, so the
            // name string itself is returned; for example, an undefined 5 gives "5".
            return enumType
                .GetMember(enumValue.ToString())
                .Where(x => x.MemberType == System.Reflection.MemberTypes.Field
                            && ((System.Reflection.FieldInfo)x).FieldType == enumType)
                .FirstOrDefault()
                ?.GetCustomAttribute<System.ComponentModel.DescriptionAttribute>()
                ?.Description ?? enumValue.ToString();
        }
    }
}
