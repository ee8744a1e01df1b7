#pragma warning disable RCS1013 // Namespace declaration should be followed by a blank line.
namespace System.Runtime.CompilerServices
{
    /// <summary>
    /// Indicates the version of the ref safety rules used by the module.
    /// </summary>
    [AttributeUsage(AttributeTargets.Module, Inherited = false)]
    internal sealed class RefSafetyRulesAttribute : Attribute
    {
        public readonly int Version;

        /// <summary>
        /// Initializes a new instance of the <see cref="RefSafetyRulesAttribute"/> class.
        /// </summary>
        public RefSafetyRulesAttribute(int v)
        {
            this.Version = v;
        }
    }
}
#pragma warning restore RCS1013 // Namespace declaration should be followed by a blank line.
