/*
 * Gathers assemblies and picks the concrete classes out of them for scanning-based registration.
 * Loaded and the GetAssembliesOf overloads build sets of assemblies. TypesFromLoadedAssemblies
 * turns one assembly into its non-abstract classes, skipping system assemblies and dynamic
 * assemblies unless asked to include them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace LanvaRen.UEM.Microsoft.DependencyInjection.Extensions
{
    public static class AllAssemblies
    {
        /// <summary>
        /// Returns the assemblies already loaded into the current application domain when the call
        /// runs; assemblies loaded afterwards are not included.
        /// </summary>
        public static IEnumerable<Assembly> Loaded()
        {
            return AppDomain.CurrentDomain.GetAssemblies();
        }

        public static IEnumerable<Assembly> GetAssembliesOf(params Type[] type)
        {
            // Null entries are dropped, and several types from one assembly yield that assembly
            // only once.
            return type.Where(t => t != null).Select(t => t.Assembly).Distinct();
        }

        public static IEnumerable<Assembly> GetAssembliesOf(params object[] instances)
        {
            return instances.Where(t => t != null).Select(t => t.GetType().Assembly).Distinct();
        }

        public static IEnumerable<Type> TypesFromLoadedAssemblies(Assembly assembly, bool skipOnError = true,
            bool includeSystemAssemblies = false, bool includeDynamicAssemblies = false)
        {
            if (!includeSystemAssemblies && IsSystemAssembly(assembly))
            {
                return Array.Empty<Type>();
            }

            if (!includeDynamicAssemblies && assembly.IsDynamic)
            {
                return Array.Empty<Type>();
            }

            IEnumerable<TypeInfo> types;
            try
            {
                // DefinedTypes can throw when some types fail to load (Mono throws only while it is
                // enumerated, hence the list). With skipOnError set, the types that did load are still used.
                types = assembly.DefinedTypes.ToList();
            }
            catch (ReflectionTypeLoadException ex)
            {
                if (!skipOnError)
                {
                    throw;
                }

                // Types that failed to load show up as null entries in ex.Types and are dropped
                // here.
                types = ex.Types.Where(t => t != null).Select(t => t.GetTypeInfo());
            }

            // Only concrete classes pass; interfaces, abstract classes and structs are filtered
            // out.
            return
                from ti in types
                where ti.IsClass && !ti.IsAbstract && !ti.IsValueType
                select ti.AsType();
        }

        /// <summary>
        /// Read once, on first use of the class, from the assembly that defines object.
        /// IsSystemAssembly treats any assembly whose product attribute matches this value by
        /// ordinal comparison as a system assembly.
        /// </summary>
        private static readonly string NetFrameworkProductName = GetNetFrameworkProductName();

        private static bool IsSystemAssembly(Assembly assembly)
        {
            var assemblyProduct = assembly.GetCustomAttribute<AssemblyProductAttribute>();
            return assemblyProduct != null && string.Compare(NetFrameworkProductName, assemblyProduct.Product,
                       StringComparison.Ordinal) == 0;
        }

        private static string GetNetFrameworkProductName()
        {
            return typeof(object).GetTypeInfo().Assembly.GetCustomAttribute<AssemblyProductAttribute>().Product;
        }
    }
}
