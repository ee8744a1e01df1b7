/*
 * Adds null checks for strings and byte arrays, quote wrapping, and removal of non-empty
 * recoverykey properties from JSON text. RemoveRecoveryKey parses the text as an array or an
 * object, strips matching properties through RemoveJsonValue and serializes the result again.
 */
using System;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace VELVEREN.Win32.Utilities.Extensions
{
    public static class StringEnumExtension
    {
        public static bool IsNullOrEmpty(this string value)
        {
            return string.IsNullOrEmpty(value);
        }

        public static bool IsNullOrEmpty(this byte[] value)
        {
            return value == null || value.Length == 0;
        }

        public static string AddQuotes(this string value)
        {
            if (value != null)
            {
                // Quotes go on both sides only when neither end has one, so abc gives "abc", while
                // "abc and abc" each get only the missing quote; an empty string becomes two
                // quotes.
                if (value.Length == 0 || (value[0] != '\"' && value[value.Length - 1] != '\"'))
                {
                    return $"\"{value}\"";
                }

                if (value[value.Length - 1] != '\"')
                {
                    return $"{value}\"";
                }

                if (value[0] != '\"')
                {
                    return $"\"{value}";
                }

                return value;
            }

            return null;
        }

        public static string RemoveRecoveryKey(this string jsonString)
        {
            try
            {
                var keyName = "recoverykey";
                // Text starting with [ is read as an array whose elements must all be objects; any
                // parse or cast failure lands in the catch and yields an empty string.
                if (jsonString.StartsWith("["))
                {
                    var jsonObj = JsonConvert.DeserializeObject<JArray>(jsonString);
                    foreach (JObject o in jsonObj)
                    {
                        RemoveJsonValue(o, keyName);
                    }
                    return JsonConvert.SerializeObject(jsonObj);
                }
                else
                {
                    var jsonObj = JsonConvert.DeserializeObject<JObject>(jsonString);
                    RemoveJsonValue(jsonObj, keyName);
                    return JsonConvert.SerializeObject(jsonObj);
                }
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        public static void RemoveJsonValue(JObject jsonObject, string keyName)
        {
            // Checks the object and every nested object, matching the key name case-insensitively,
            // and removes a property only when its value reads as a non-empty string.
            foreach (var propertyOfInterest in jsonObject.DescendantsAndSelf().OfType<JObject>().Select(obj => obj.Property(keyName, StringComparison.OrdinalIgnoreCase)).Where(property => property != null && !IsNullOrEmpty(property.Value.Value<string>())))
            {
                propertyOfInterest.Remove();
            }
        }
    }
}
