/*
 * Adds collection guard extensions in the EnsureThat style. Each guard throws an ArgumentException
 * built by Ensure.ExceptionFactory with EnsureThat's stock messages, and otherwise returns the
 * same sequence so calls can be chained.
 */
using EnsureThat;
using System.Collections.Generic;
using System.Linq;

namespace LanvaRen.UEM.DesiredStateManagement.Utilities
{
    public static class CollectionEnsureHelper
    {
        /// <summary>
        /// Verify that the collection does not contain any item which matches the predicate.
        /// </summary>
        public static IEnumerable<T> EnsureThatNotAny<T>(this IEnumerable<T> value, System.Func<T, bool> predicate,
            string paramName = null, OptsFn optsFn = null)
            where T : class
        {
            // A null sequence throws here, before any enumeration.
            Ensure.Any.IsNotNull(value, paramName);

            // Any stops at the first match. The same sequence object is returned, so a lazy query
            // runs again when the caller enumerates it.
            if (value.Any(predicate))
            {
                throw Ensure.ExceptionFactory.ArgumentException(ExceptionMessages.Collections_Any_Failed, paramName, optsFn);
            }

            return value;
        }

        /// <summary>
        /// Verify that the collection does have at least one item
        /// </summary>
        public static IEnumerable<T> EnsureThatHasItems<T>(this IEnumerable<T> value,
            string paramName = null, OptsFn optsFn = null)
            where T : class
        {
            Ensure.Any.IsNotNull(value, paramName);

            // Any pulls at most one element to decide emptiness.
            if (!value.Any())
            {
                throw Ensure.ExceptionFactory.ArgumentException(ExceptionMessages.Collections_HasItemsFailed, paramName, optsFn);
            }
            return value;
        }

        /// <summary>
        /// Variant for value-type elements. It has no null check, so a null sequence reaches Any,
        /// which throws ArgumentNullException.
        /// </summary>
        public static IEnumerable<T> EnsureThatHasValueItems<T>(this IEnumerable<T> value, string paramName = null, OptsFn optsFn = null)
            where T : struct
        {
            if (!value.Any())
            {
                throw Ensure.ExceptionFactory.ArgumentException(ExceptionMessages.Collections_HasItemsFailed, paramName, optsFn);
            }
            return value;
        }
    }
}
