/*
 * Defines two internal attribute types that record nullable reference annotations as byte flags.
 * NullableAttribute holds an array of flags, and NullableContextAttribute holds one flag for a
 * class, method, interface, delegate or struct.
 */
#nullable enable

namespace System.Runtime.CompilerServices
{
    [global::System.AttributeUsage(global::System.AttributeTargets.Class | global::System.AttributeTargets.Event | global::System.AttributeTargets.Field | global::System.AttributeTargets.GenericParameter | global::System.AttributeTargets.Parameter | global::System.AttributeTargets.Property | global::System.AttributeTargets.ReturnValue, AllowMultiple = false, Inherited = false)]
    internal sealed class NullableAttribute : global::System.Attribute
    {
        public readonly byte[] NullableFlags;

        /// <summary>
        /// Wraps the single byte in a one-element array so that both constructors give the same
        /// NullableFlags shape; for example, a = 1 yields {1}.
        /// </summary>
        public NullableAttribute(byte a) { NullableFlags = new byte[] { a }; }
        /// <summary>
        /// Stores the caller's array reference as is, so later changes to that array show through
        /// NullableFlags.
        /// </summary>
        public NullableAttribute(byte[] a) { NullableFlags = a; }
    }

    [global::System.AttributeUsage(global::System.AttributeTargets.Class | global::System.AttributeTargets.Method | global::System.AttributeTargets.Interface | global::System.AttributeTargets.Delegate | global::System.AttributeTargets.Struct, AllowMultiple = false, Inherited = false)]
    internal sealed class NullableContextAttribute : global::System.Attribute
    {
        public readonly byte Flag;

        public NullableContextAttribute(byte a) { Flag = a; }
    }
}
