using VELVEREN.Win32.Utilities.RegistryManager;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;

namespace EvviNo.Hub.Device.Management.WinMock.Extensions
{
    internal static class RegistryKeyExtensions
    {
        public static T LoadProperties<T>(this IRegistryManager instance, RegistryKey registryKey, T c) where T : class
        {
            foreach (var p in typeof(T).GetRuntimeProperties())
            {
                var type = p.PropertyType;
                var value = instance.GetValue(registryKey, p.Name);

                // Missing values are skipped, leaving the property's existing value on the object.
                if (value == null)
                {
                    continue;
                }

                // Values not already of the property's type are parsed from their string form (a
                // multi-string item by item into an array property), so a property whose type has
                // no string converter throws here and stops the load.
                var safeValue = type.IsInstanceOfType(value) ? value
                    : value is string[] items && type.IsArray ? ConvertItems(items, type.GetElementType())
                    : TypeDescriptor.GetConverter(type).ConvertFromString(value.ToString());
                p.SetValue(c, safeValue);
            }

            return c;
        }

        private static Array ConvertItems(string[] items, Type elementType)
        {
            var array = Array.CreateInstance(elementType, items.Length);
            for (var i = 0; i < items.Length; i++)
            {
                array.SetValue(TypeDescriptor.GetConverter(elementType).ConvertFromString(items[i]), i);
            }

            return array;
        }

        /// <summary>
        /// One item per subkey of the given key, each built around its own writable subkey and
        /// loaded from it, as the provider's collection getters do.
        /// </summary>
        public static ICollection<T> LoadSubKeys<T>(this IRegistryManager instance, RegistryKey registryKey, Func<RegistryKey, T> create) where T : class
        {
            var result = new List<T>();
            foreach (var keysName in instance.GetSubKeyNames(registryKey))
            {
                var incomingKey = instance.OpenSubKey(registryKey, keysName, true);
                if (incomingKey != null)
                {
                    result.Add(instance.LoadProperties(incomingKey, create(incomingKey)));
                }
            }

            return result;
        }

        public static T AddProperties<T>(this IRegistryManager instance, RegistryKey registryKey, T mockObject) where T : class
        {
            foreach (var p in typeof(T).GetRuntimeProperties())
            {
                // Null properties are written as an empty string, which reads back as empty rather
                // than null.
                instance.SetValue(registryKey, p.Name, p.GetValue(mockObject) ?? string.Empty);
            }

            return mockObject;
        }
    }
}
