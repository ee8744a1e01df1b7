/*
 * Module-level marker holding the version of the ref safety rules the compiler applied to this
 * module.
 */
namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Module, AllowMultiple = false, Inherited = false)]
    internal sealed partial class RefSafetyRulesAttribute : Attribute
    {
        public readonly int Version;

        public RefSafetyRulesAttribute(int n)
        {
            Version = n;
        }
    }
}
