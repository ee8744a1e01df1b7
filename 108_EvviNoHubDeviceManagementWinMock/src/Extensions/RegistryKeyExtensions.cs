using VELVEREN.Win32.Utilities.RegistryManager;
using Microsoft.Win32;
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

                // Values are parsed from their string form, so a property whose type has no string
                // converter throws here and stops the load.
                var safeValue = TypeDescriptor.GetConverter(type).ConvertFromString(value.ToString());
                p.SetValue(c, safeValue);
            }

            return c;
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
