/*
 * Throws ArgumentNullException named by paramName when value is null; a non-nullable value type
 * never throws.
 */
using System;

namespace LanvaRen.UEM.Microsoft.DependencyInjection.Extensions
{
    public static class Validate
    {
        public static void NotNull<T>(T value, string paramName)
        {
            if (value == null)
            {
                throw new ArgumentNullException(paramName);
            }
        }
    }
}
