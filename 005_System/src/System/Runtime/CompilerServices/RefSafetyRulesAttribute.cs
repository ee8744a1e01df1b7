/*
 * Module-level attribute recording one integer version. It applies at most once per module and is
 * not inherited.
 */
using System;

namespace System.Runtime.CompilerServices {
  [System.AttributeUsage(System.AttributeTargets.Module,
                         AllowMultiple = false,
                         Inherited = false)]
  internal sealed class RefSafetyRulesAttribute : Attribute {
    public readonly int Version;

    public RefSafetyRulesAttribute(int g) => Version = g;
  }
}
