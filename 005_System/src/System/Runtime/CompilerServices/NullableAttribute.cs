/*
 * Attribute carrying a byte array of nullability flags for types, members, parameters, return
 * values and generic parameters. It applies at most once per target and is not inherited.
 */
using System;

namespace System.Runtime.CompilerServices {
  [System.AttributeUsage(System.AttributeTargets.Class |
                         System.AttributeTargets.Property |
                         System.AttributeTargets.Field |
                         System.AttributeTargets.Event |
                         System.AttributeTargets.Parameter |
                         System.AttributeTargets.ReturnValue |
                         System.AttributeTargets.GenericParameter,
                      AllowMultiple = false,
                      Inherited = false)]
  internal sealed class NullableAttribute : Attribute {
    public readonly byte[] NullableFlags;

    /// <summary>
    /// Wraps the single byte in a one-element array, so readers always see an array.
    /// </summary>
    public NullableAttribute(byte g) => NullableFlags = new byte[] { g };

    /// <summary>
    /// Stores the given array reference as is, without copying it.
    /// </summary>
    public NullableAttribute(byte[] g) => NullableFlags = g;
  }
}
