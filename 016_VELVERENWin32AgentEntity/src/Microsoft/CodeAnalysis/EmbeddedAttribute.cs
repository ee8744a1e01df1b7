/*
 * Marker attribute the C# compiler uses to tag types embedded in this assembly alone.
 */
using System;

namespace Microsoft.CodeAnalysis
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Delegate | AttributeTargets.Enum | AttributeTargets.Interface, AllowMultiple = false)]
    internal sealed class EmbeddedAttribute : Attribute
    {
    }
}
