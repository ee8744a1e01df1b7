/*
 * Declares an empty sealed attribute that is visible only inside this assembly.
 */
namespace Microsoft.CodeAnalysis
{
    internal sealed class EmbeddedAttribute : System.Attribute
    {
    }
}
