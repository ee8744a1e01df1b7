/*
 * Nullable annotation flags that the C# compiler writes to metadata and reads back for this
 * assembly.
 */
namespace System.Runtime.CompilerServices
{
    [AttributeUsage(
        AttributeTargets.Class |
        AttributeTargets.Property |
        AttributeTargets.Field |
        AttributeTargets.Event |
        AttributeTargets.Parameter |
        AttributeTargets.ReturnValue |
        AttributeTargets.GenericParameter,
        AllowMultiple = false,
        Inherited = false)]
    internal sealed partial class NullableAttribute : Attribute
    {
        public readonly byte[] NullableFlags;

        /// <summary>
        /// One flag for the whole type, stored as a one-element array.
        /// </summary>
        public NullableAttribute(byte n)
        {
            NullableFlags = new byte[] { n };
        }

        /// <summary>
        /// Keeps the caller's array, which holds one flag for each type in the signature, in order.
        /// </summary>
        public NullableAttribute(byte[] n)
        {
            NullableFlags = n;
        }
    }
}
