/*
 * Tells whether a value is a non-string implementing IEnumerable, so strings count as scalars.
 */
using System;
using System.Collections;
using System.Linq;

namespace LanvaRen.UEM.RulesEngine.Extensions
{
    public static class ObjectEx
    {
        public static bool IsEnumerable(this object @this)
        {
            return @this is not string && @this.GetType().GetInterfaces().Contains(typeof(IEnumerable));
        }
    }
}
