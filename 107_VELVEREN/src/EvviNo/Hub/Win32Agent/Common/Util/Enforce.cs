/*
 * Guard helpers that throw an argument exception when a parameter is null, empty, whitespace or
 * its type's default value, and do nothing otherwise.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace EvviNo.Hub.Win32Agent.Common.Util
{
    public static class Enforce
    {
        /// <summary>
        /// T is unconstrained, so for a non-nullable value type the null test is never true and
        /// nothing is thrown.
        /// </summary>
        public static void NotNull<T>(T value, string paramName)
        {
            if (null == value)
            {
                throw new ArgumentNullException(paramName);
            }
        }

        public static void NotNull<T>(T value, string paramName, string message) where T : class
        {
            if (null == value)
            {
                throw new ArgumentNullException(paramName, message);
            }
        }

        /// <summary>
        /// Null throws ArgumentException with paramName as its message rather than
        /// ArgumentNullException; an empty sequence throws ArgumentOutOfRangeException.
        /// Cast&lt;object&gt;().Any() reads at most one element.
        /// </summary>
        public static void NotNullOrEmpty<T>(T value, string paramName) where T : class, IEnumerable
        {
            if (null == value)
            {
                throw new ArgumentException(paramName);
            }

            if (!value.Cast<object>().Any())
            {
                throw new ArgumentOutOfRangeException(paramName);
            }
        }

        public static void NotNullOrEmpty(string value, string paramName)
        {
            if (string.IsNullOrEmpty(value))
            {
                throw new ArgumentException("Cannot be null or empty.", paramName);
            }
        }

        /// <summary>
        /// For reference types the default is null, so null is rejected too; for int it rejects 0,
        /// and for Guid it rejects Guid.Empty.
        /// </summary>
        public static void NotDefault<T>(T value, string paramName)
        {
            if (EqualityComparer<T>.Default.Equals(value, default(T)))
            {
                throw new ArgumentException("Cannot be a default value.", paramName);
            }
        }

        public static void NotNullOrWhitespace(string value, string paramName)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                throw new ArgumentException("Cannot be null, empty or whitespace.", paramName);
            }
        }

        /// <summary>
        /// Checks only Length and throws ArgumentOutOfRangeException naming paramName when it is 0.
        /// </summary>
        public static void NotZeroLength<T>(T[] array, string paramName)
        {
            if (array.Length == 0)
            {
                throw new ArgumentOutOfRangeException(paramName);
            }
        }

        public static void NotZeroLength<T>(List<T> list, string paramName)
        {
            if (list.Count == 0)
            {
                throw new ArgumentOutOfRangeException(paramName);
            }
        }
    }
}
