/*
 * Declares two marker attributes: an empty EmbeddedAttribute, and RefSafetyRulesAttribute, which
 * is allowed once per module and keeps its constructor argument in Version.
 */
using System.Runtime.CompilerServices;

namespace Microsoft.CodeAnalysis
{
    sealed class EmbeddedAttribute : System.Attribute
    {
        public EmbeddedAttribute() { }
    }
}
namespace System.Runtime.CompilerServices
{
    using System;

    [AttributeUsage(AttributeTargets.Module, AllowMultiple = false, Inherited = false)]
    sealed class RefSafetyRulesAttribute : Attribute
    {
        public readonly int Version;

        public RefSafetyRulesAttribute(int c) { Version = c; }
    }
}
