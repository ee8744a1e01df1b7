/*
 * Wraps a loaded Assembly behind IAssemblyWrapper to expose its name, its types, its Guid
 * attribute and instance creation.
 */
namespace Intel.Ccs.Client.Wrappers
{
    using System;
    using System.Reflection;
    using System.Runtime.InteropServices;

    internal class AssemblyWrapper : IAssemblyWrapper
    {
        private readonly Assembly _assembly;

        public AssemblyWrapper(Assembly assembly)
        {
            _assembly = assembly ?? throw new ArgumentNullException(nameof(assembly));
        }

        public string? Name => _assembly.GetName().Name;

        /// <summary>
        /// GetTypes throws ReflectionTypeLoadException if any type in the assembly cannot be
        /// loaded.
        /// </summary>
        public Type[] Types => _assembly.GetTypes();

        /// <summary>
        /// GetCustomAttribute returns null when the assembly has no GuidAttribute.
        /// </summary>
        public GuidAttribute Guid => _assembly.GetCustomAttribute<GuidAttribute>();

        public object? CreateInstance(Type type, object?[]? args)
        {
            // Looks the type up by its full name, ignoring case, and passes args to the matching
            // constructor; the null binder and culture select the defaults.
            return _assembly.CreateInstance(type.ToString(), true, BindingFlags.CreateInstance, null, args, null, null);
        }
    }
}
