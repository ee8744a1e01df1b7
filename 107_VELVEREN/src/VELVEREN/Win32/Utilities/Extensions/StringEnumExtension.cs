using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceProcess;

namespace VELVEREN.Win32.Utilities.Extensions
{
    public static class StringEnumExtension
    {
        public static bool IsNullOrEmpty(this string value)
        {
            return String.IsNullOrEmpty(value);
        }

        // Overload for byte arrays
        public static bool IsNullOrEmpty(this byte[] value)
        {
            return value == null || value.Length == 0;
        }

        public static string AddQuotes(this string value)
        {
            if(value == null) return null;
            if (value.Length == 0) return "\"\"";
            if (value[value.Length - 1] != '"')
            {
                if (value[0] != '"')
                {
                    return '"' + value + '"';
                }
                else
                {
                    return value + '"';
                }
            }
            else
            {
                if (value[0] != '"')
                {
                    return '"' + value;
                }
                else
                {
                    return value;
                }
            }
        }

        public static string RemoveRecoveryKey(this string jsonString)
        {
            try
            {
                var keyToRemove = "recoverykey";
                if (jsonString.StartsWith("["))
                {
                    var jsonObject = JsonConvert.DeserializeObject<List<JObject>>(jsonString.ToLowerInvariant());

                    foreach (var obj in jsonObject)
                    {
                        RemoveJsonValue(obj, keyToRemove);
                    }

                    return JsonConvert.SerializeObject(jsonObject);
                }
                else
                {
                    var jsonObject = JsonConvert.DeserializeObject<JObject>(jsonString.ToLowerInvariant());
                    RemoveJsonValue(jsonObject, keyToRemove);
                    return JsonConvert.SerializeObject(jsonObject);
                }
            }
            catch (Exception)
            {
                return jsonString;
            }
        }

        public static void RemoveJsonValue(JObject jsonObject, string keyName)
        {
            var properties = jsonObject.DescendantsAndSelf().OfType<JObject>()
            .Where(obj => obj[keyName] != null && !IsNullOrEmpty(obj[keyName].Value<string>()));

            foreach (var property in properties)
            {
                property.Remove(keyName);
            }
        }
    }
}
