/*
 * Defines an internal attribute, placed once per module, that holds a ref-safety rules version
 * number set through its constructor.
 */
#nullable enable

namespace System.Runtime.CompilerServices
{
    [global::System.AttributeUsage(global::System.AttributeTargets.Module, AllowMultiple = false, Inherited = false)]
    internal sealed class RefSafetyRulesAttribute : System.Attribute
    {
        public int Version;
        public RefSafetyRulesAttribute(int a) { this.Version = a; }
    }
}
