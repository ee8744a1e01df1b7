/*
 * Attribute holding one nullability flag byte for a class, struct, interface, method or delegate.
 * It applies at most once per target and is not inherited.
 */
using System;

namespace System.Runtime.CompilerServices {
  [System.AttributeUsage(System.AttributeTargets.Class |
                         System.AttributeTargets.Struct |
                         System.AttributeTargets.Method |
                         System.AttributeTargets.Interface |
                         System.AttributeTargets.Delegate,
                      AllowMultiple = false,
                      Inherited = false)]
  internal sealed class NullableContextAttribute : Attribute {
    public readonly byte Flag;

    /// <summary>
    /// Stores the byte unchanged in Flag.
    /// </summary>
    public NullableContextAttribute(byte g) => this.Flag = g;
  }
}
