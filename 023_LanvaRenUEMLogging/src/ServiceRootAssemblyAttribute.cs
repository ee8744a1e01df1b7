/*
 * Marks the assembly that AssemblyHelper treats as the service root.
 */
using System;

namespace LanvaRen.UEM.Logging;

[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = false)]
public sealed class ServiceRootAssemblyAttribute : Attribute
{
}
