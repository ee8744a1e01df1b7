/*
 * Returns an enum value's Description attribute text, or its ToString text if it has none.
 */
using System;
using System.ComponentModel;
using System.Reflection;

namespace Intel.Ccs.ClientCollector.Utils
{
    internal static class Extensions
    {
        public static string GetDescription(this Enum value)
        {
            // Flag combinations and undefined numbers match no single field, so their ToString
            // text comes back.
            var attribute = value.GetType()
                .GetField(value.ToString())
                ?.GetCustomAttribute(typeof(DescriptionAttribute)) as DescriptionAttribute;

            return attribute == null ? value.ToString() : attribute.Description;
        }
    }
}
