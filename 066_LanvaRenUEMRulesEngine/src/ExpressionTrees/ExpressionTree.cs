/*
 * Shared constants: a '.' splitter for accessor paths, an empty array, and a single-null array.
 */
namespace LanvaRen.UEM.RulesEngine.ExpressionTrees;

using System;

public static class ExpressionTree
{
    public static readonly char[] AccessorSplitter = ['.'];

    public static readonly object[] ArrayWithNothing = Array.Empty<object>();
    public static readonly object[] ArrayWithNull = new object[1];
}
