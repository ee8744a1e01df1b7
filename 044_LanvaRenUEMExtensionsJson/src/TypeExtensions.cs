/*
 * Reports whether a type is Nullable<T>. Reference types, including string, give false.
 */
using System;

namespace LanvaRen.UEM.Extensions.Json
{
    internal static class TypeExtensions
    {
        internal static bool IsTypeNullable(this Type type)
        {
            return Nullable.GetUnderlyingType(type) is not null;
        }
    }
}
