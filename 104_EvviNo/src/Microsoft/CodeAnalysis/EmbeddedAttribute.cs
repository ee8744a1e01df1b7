#pragma warning disable RCS1013 // Namespace declaration should be followed by a blank line.
namespace Microsoft.CodeAnalysis
{
    /// <summary>
    /// Indicates that code is embedded to the containing assembly. This type is internal and might be removed in the future.
    /// </summary>
    internal sealed class EmbeddedAttribute : System.Attribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EmbeddedAttribute"/> class.
        /// </summary>
        public EmbeddedAttribute()
        {
        }
    }
}
#pragma warning restore RCS1013 // Namespace declaration should be followed by a blank line.
