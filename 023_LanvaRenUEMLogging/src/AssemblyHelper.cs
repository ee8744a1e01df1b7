/*
 * Resolves identity details for the service root assembly, which is the first loaded assembly
 * marked with ServiceRootAssemblyAttribute or otherwise the entry assembly. Both cached fields are
 * computed once, on first use of the class. The name lookups prefer explicit assembly attributes,
 * then fall back to file metadata or the assembly's simple name.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reflection;

namespace LanvaRen.UEM.Logging;

[ExcludeFromCodeCoverage]
internal static class AssemblyHelper
{
    /// <summary>
    /// Static fields initialise in textual order, so this must stay above ServiceRootAssemblyName,
    /// which reads it.
    /// </summary>
    private static readonly Assembly ServiceRootAssembly = GetServiceRootAssembly();
    private static readonly AssemblyName ServiceRootAssemblyName = ServiceRootAssembly.GetName();

    internal static string GetEntryAssemblyVersion()
    {
        return ServiceRootAssemblyName.Version.ToString();
    }

    internal static string GetServiceName()
    {
        var assemblyServiceNameAttribute = ServiceRootAssembly.GetCustomAttribute<AssemblyServiceNameAttribute>();
        if (assemblyServiceNameAttribute != null)
        {
            return assemblyServiceNameAttribute.ServiceName;
        }

        return ServiceRootAssemblyName.Name;
    }

    internal static string GetApplicationName()
    {
        var assemblyApplicationNameAttribute = ServiceRootAssembly.GetCustomAttribute<AssemblyApplicationNameAttribute>();
        if (assemblyApplicationNameAttribute != null)
        {
            return assemblyApplicationNameAttribute.ApplicationName;
        }
        // Reads version resources from the assembly's file on disk; consulted only when no
        // explicit attribute exists.
        var versionInfo = FileVersionInfo.GetVersionInfo(ServiceRootAssembly.Location);
        if (!string.IsNullOrEmpty(versionInfo.ProductName))
        {
            return versionInfo.ProductName;
        }

        return ServiceRootAssemblyName.Name;
    }

    private static Assembly GetServiceRootAssembly()
    {
        // Which assembly wins among several marked ones depends on the order GetAssemblies returns
        // them.
        return AppDomain.CurrentDomain.GetAssemblies()
                        .Where(assembly => assembly.GetCustomAttribute<ServiceRootAssemblyAttribute>() != null)
                        .DefaultIfEmpty(Assembly.GetEntryAssembly())
                        .First();
    }
}
