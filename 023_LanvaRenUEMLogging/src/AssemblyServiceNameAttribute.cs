/*
 * Assembly-level attribute supplying a service name that AssemblyHelper.GetServiceName prefers
 * over the assembly's simple name.
 */
using System;

namespace LanvaRen.UEM.Logging;

[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = false)]
public sealed class AssemblyServiceNameAttribute : Attribute
{
    public AssemblyServiceNameAttribute(string serviceName)
    {
        ServiceName = serviceName;
    }

    public string ServiceName { get; }
}
