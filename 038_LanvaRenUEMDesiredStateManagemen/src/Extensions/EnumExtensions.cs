/*
 * Converts between enum values and their wire strings.
 */
using System;
using System.Runtime.Serialization;
using System.Text.Json;

namespace LanvaRen.UEM.DesiredStateManagement.Extensions
{
    public static class EnumExtensions
    {
        public static string GetEnumMemberValue<T>(this T value)
            where T : Enum
        {
            var memberInfo = typeof(T).GetMember(value.ToString());
            if (memberInfo.Length > 0)
            {
                // Uses the member's EnumMember value when it has one, otherwise the plain name. A
                // flags combination such as "A, B" matches no single member, so ToString() is
                // returned.
                var attributes = (EnumMemberAttribute)Attribute.GetCustomAttribute(memberInfo[0], typeof(EnumMemberAttribute));
                if (attributes != null)
                {
                    return attributes.Value;
                }
            }
            return value.ToString();
        }

        public static T GetValueFromEnumMemberValue<T>(this string enumMemberValue)
        {
            // Quotes the string into a JSON literal and deserializes it with
            // DefaultSerializerOptions, so whatever converter applies to T decides the match.
            return JsonSerializer.Deserialize<T>("\"" + enumMemberValue + "\"", JsonUtility.DefaultSerializerOptions);
        }
    }
}
