/*
 * Default nullability flag for members inside the marked type or method, so the compiler can leave
 * out NullableAttribute wherever that flag applies.
 */
namespace System.Runtime.CompilerServices
{
    [AttributeUsage(
        AttributeTargets.Class |
        AttributeTargets.Struct |
        AttributeTargets.Delegate |
        AttributeTargets.Method |
        AttributeTargets.Interface,
        AllowMultiple = false,
        Inherited = false)]
    internal sealed partial class NullableContextAttribute : Attribute
    {
        public readonly byte Flag;

        public NullableContextAttribute(byte n)
        {
            Flag = n;
        }
    }
}
