/*
 * Marker attribute with no members, internal to this assembly.
 */
using System;

namespace Microsoft.CodeAnalysis {
  internal sealed class EmbeddedAttribute : Attribute { }
}
