using System;

namespace Microsoft.CodeAnalysis
{
    /// <summary>
    /// Indicates that the compiler can emit the attribute.  If it is found in the module resources, and it is internal, the runtime
    /// can ignore it.  In that case, it does not count as an extension module.
    /// </summary>
    internal sealed class EmbeddedAttribute : Attribute
    {
        /// <summary>
        /// Initializes a instance of EmbeddedAttribute class.
        /// </summary>
        public EmbeddedAttribute() { }
    }
}

namespace System.Runtime.CompilerServices
{
    /// <summary>
    ///  This attribute is emitted by Roslyn when using `ref struct`, `ref readonly`, `scoped`, or `allow ref struct`.
    /// </summary>
    [AttributeUsage(AttributeTargets.Module, AllowMultiple = false, Inherited = false)]
    internal sealed class RefSafetyRulesAttribute : Attribute
    {
        /// <summary>
        /// The version of the ref safety rules.
        /// Checkout https://docs.microsoft.com/en-us/dotnet/csharp/language-reference/proposals/csharp-8.0/span-safety for more details
        /// </summary>
        public int Version { get; }
        /// <summary>
        /// Creates an instance of the <see cref="RefSafetyRulesAttribute"/> class
        /// </summary>
        /// <param name="ver"> The version of the ref safety rules. </param>
        public RefSafetyRulesAttribute(int ver) => Version = ver;
    }
}
