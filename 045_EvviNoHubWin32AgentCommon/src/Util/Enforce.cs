using System;
using System.Collections.Generic;
using System.Linq;

namespace EvviNo.Hub.Win32Agent.Common.Util
{
    public static class Enforce
    {
        /// <summary>Enforces that the given value is not null.</summary>
        /// <typeparam name="T">The type of the variable to check.</typeparam>
        /// <param name="value">The value to validate.</param>
        /// <param name="paramName">The name of the parameter.</param>
        /// <exception cref="ArgumentNullException"><paramref name="paramName"/> is null.</exception>
        public static void NotNull<T>(T value, string paramName)
        {
            if (value == null)
            {
                throw new ArgumentNullException(paramName);
            }
        }

        /// <summary>Enforces that the given reference is not null.</summary>
        /// <typeparam name="T">The type of the variable to check.</typeparam>
        /// <param name="value">The value to validate.</param>
        /// <param name="paramName">The name of the parameter.</param>
        /// <param name="message">The message to display if the value is null.</param>
        /// <exception cref="ArgumentNullException"><paramref name="paramName"/> is null.</exception>
        public static void NotNull<T>(T value, string paramName, string message) where T : class
        {
            if (value == null)
            {
                throw new ArgumentNullException(paramName, message);
            }
        }

        public static void NotNullOrEmpty<T>(T value, string paramName) where T : class, System.Collections.IEnumerable
        {
            if (value == null)
            {
                throw new ArgumentException(paramName);
            }

            int count = Enumerable.Cast<Object>(value).Count();

            if (count <= 0)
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
