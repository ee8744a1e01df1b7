/*
 * Extension helpers for untyped and generic sequences: detecting non-string enumerables, taking
 * the first or sole element of a non-generic IEnumerable, null-tolerant emptiness checks, lazy
 * per-item conversion and subset tests through a HashSet. Most of these helpers treat a null
 * source as empty instead of throwing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace EvviNo.Hub.SfdAgent.Common
{
    public static class ArrayExtensions
    {
        public static bool IsEnumerable(this object value, out IEnumerable enumerable)
        {
            enumerable = null;

            // Strings implement IEnumerable of char but are excluded here, so a string value is
            // reported as not enumerable.
            if (value == null || value is string)
                return false;
          
            if (value is IEnumerable enumerableTest)
            {
                enumerable = enumerableTest;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns the element only when the sequence holds exactly one; zero elements or two or
        /// more give null, as does a lone null element, so a null result can't tell these cases
        /// apart.
        /// </summary>
        public static object SingleOrDefault(this IEnumerable source)
        {
            if (source == null)
            {
                return null;
            }

            var enumerator = source.GetEnumerator();
            if (enumerator.MoveNext())
            {
                var cur = enumerator.Current;
                if (!enumerator.MoveNext())
                {
                    return cur;
                }
            }

            return null;
        }

        public static object FirstOrDefault(this IEnumerable source)
        {
            if (source == null)
            {
                return null;
            }

            var enumerator = source.GetEnumerator();
            return enumerator.MoveNext() ? enumerator.Current : null;
        }

        public static bool IsNullOrEmpty<T>(this IEnumerable<T> source) => source == null || !source.Any();

        public static IEnumerable<T> AsEmptyIfNull<T>(this IEnumerable<T> source) => source ?? Enumerable.Empty<T>();

        /// <summary>
        /// Lazy iterator: nothing runs until enumeration, the converter is called once per item as
        /// it is read, and a null source yields an empty sequence.
        /// </summary>
        public static IEnumerable<T> Convert<T>(this IEnumerable source, Converter<object, T> converter)
        {
            if (source != null)
            {
                foreach (var o in source)
                {
                    yield return converter(o);
                }
            }
        }

        /// <summary>
        /// Builds a set from source, so duplicates there don't matter; the result is true when
        /// every distinct source item appears in other.
        /// </summary>
        public static bool IsSubsetOf<T>(this IEnumerable<T> source, IEnumerable<T> other) =>
            new HashSet<T>(source).IsSubsetOf(other);
    }
}
