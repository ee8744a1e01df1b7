/*
 * Adds two CimInstance helpers: one copies same-named CIM property values into an object's
 * properties by reflection, and the other runs a CIM method on the instance through a short-lived
 * local session and returns its UInt32 result.
 */
using System.Reflection;

namespace Microsoft.Management.Infrastructure {
    static class CimExtensions {
        public static T LoadProperties<T>(this CimInstance instance, T t) where T : class {
            foreach (var pi in typeof(T).GetRuntimeProperties()) {
                // Properties missing from the instance or holding null are skipped, so t keeps its
                // current value for them.
                var value = instance.CimInstanceProperties[pi.Name]?.Value;
                if (value != null) {
                    pi.SetValue(t, value);
                }
            }
            return t;
        }

        public static uint InvokeMethod(this CimInstance instance, string methodName, params CimMethodParameter[] parameters) {
            using (var session = CimSession.Create(null)) {
                var methodParameters = new CimMethodParametersCollection();
                foreach (var parameter in parameters) {
                    methodParameters.Add(parameter);
                }
                return (uint)session.InvokeMethod(instance, methodName, methodParameters).ReturnValue.Value;
            }
        }
    }
}
