using System;

namespace Storage.Common
{
    /// <summary>
    /// Argument checks of the storage providers.
    /// </summary>
    public static class Enforce
    {
        /// <summary>Enforces that the given value is not null.</summary>
        /// <returns>The checked value.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="value"/> is null.</exception>
        public static T NotNull<T>(T value, string paramName)
        {
            if (value == null)
            {
                throw new ArgumentNullException(paramName);
            }

            return value;
        }

        /// <summary>Enforces that the given string is neither null nor empty.</summary>
        /// <returns>The checked value.</returns>
        /// <exception cref="ArgumentException"><paramref name="value"/> is null or empty.</exception>
        public static string NotNullOrEmpty(string value, string paramName)
        {
            if (string.IsNullOrEmpty(value))
            {
                throw new ArgumentException("Cannot be null or empty.", paramName);
            }

            return value;
        }
    }
}
