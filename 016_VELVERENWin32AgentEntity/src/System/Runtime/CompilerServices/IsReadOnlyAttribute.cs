/*
 * Compiler-recognized marker for readonly structs and members, declared inside this assembly so it
 * can carry it.
 */
namespace System.Runtime.CompilerServices
{
    [AttributeUsage(
        AttributeTargets.Class |
        AttributeTargets.Struct |
        AttributeTargets.Property |
        AttributeTargets.Method,
        Inherited = false)]
    internal sealed class IsReadOnlyAttribute : Attribute
    {
    }
}
