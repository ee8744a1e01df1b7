using System.Reflection;

namespace Microsoft.Management.Infrastructure {
    static class CimExtensions {
        public static T LoadProperties<T>(this CimInstance instance, T t) where T : class {
            foreach (var pi in typeof(T).GetRuntimeProperties()) {
                var value = instance.CimInstanceProperties[pi.Name]?.Value;
                if (value != null) {
                    pi.SetValue(t, value);
                }
            }
            return t;
        }
    }
}
