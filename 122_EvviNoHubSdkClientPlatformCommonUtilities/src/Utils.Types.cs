using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;

namespace EvviNo.Hub.Sdk.ClientPlatform.CommonUtilities
{
    public static partial class Utils
    {
        /// <summary>
        /// Add the types of the assemblies loaded in the application domain that are, or implement, T to
        /// the bag, as (full name, type); with classesOnly, only the classes that can be created. An
        /// assembly whose types cannot be read adds those it can.
        /// </summary>
        public static ConcurrentBag<(string, object)> GetTypesFromAssemblies<T>(ConcurrentBag<(string, object)> types, bool classesOnly)
        {
            Parallel.ForEach(AppDomain.CurrentDomain.GetAssemblies().Where(x => !x.IsDynamic), assembly =>
            {
                Type[] assemblyTypes;
                try
                {
                    assemblyTypes = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException ex)
                {
                    Logger?.LogDebug("{currentMethod} | Not all types of {assembly} load: {reason}", GetCurrentMethod(), assembly.FullName, ex.LoaderExceptions.FirstOrDefault()?.Message);
                    assemblyTypes = ex.Types.Where(x => x != null).ToArray();
                }

                foreach (var type in assemblyTypes.Where(x => IsTypeOf<T>(x, classesOnly)))
                    types.Add((type.FullName, type));
            });

            return types;
        }

        // A type whose fields name a type the runtime lacks fails to load when inspected: it is skipped.
        private static bool IsTypeOf<T>(Type type, bool classesOnly)
        {
            try
            {
                return typeof(T).IsAssignableFrom(type) && (!classesOnly || type.IsClass && !type.IsAbstract && !type.ContainsGenericParameters);
            }
            catch (TypeLoadException)
            {
                return false;
            }
        }
    }
}
