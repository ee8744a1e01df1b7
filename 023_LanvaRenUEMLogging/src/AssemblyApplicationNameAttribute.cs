/*
 * Assembly-level attribute naming the application; AssemblyHelper.GetApplicationName prefers it
 * over the product name and the assembly name.
 */
using System;

namespace LanvaRen.UEM.Logging;

[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = false)]
public sealed class AssemblyApplicationNameAttribute : Attribute
{
    public AssemblyApplicationNameAttribute(string applicationName)
    {
        ApplicationName = applicationName;
    }

    public string ApplicationName { get; }
}
