namespace EvviNo.Hub.Sdk.Validation
{
    using System;
    using Exceptions;

    /// <summary>
    ///     The method validator.
    /// </summary>
    public static class Validator
    {
        /// <summary>
        ///     Checks if the endpoint is not null, empty, or whitespace.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        /// <param name="parameterName">The parameter name.</param>
        public static void ValidateEndpointIsNotMissing(string parameter, string parameterName)
        {
            // Whitespace-only values count as missing, and this throws MissingEndpointException
            // rather than an argument exception, so callers can catch endpoint problems apart.
            if (string.IsNullOrWhiteSpace(parameter))
            {
                throw new MissingEndpointException(parameterName);
            }
        }

        /// <summary>
        ///     Validates the Object parameter.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        /// <param name="parameterName">The parameter name.</param>
        public static void ValidateObject(
            object parameter,
            string parameterName)
        {
            if (parameter == null)
            {
                // Only null is rejected here; empty strings or default values pass.
                throw new ArgumentNullException(parameterName);
            }
        }

        /// <summary>
        ///     Validates the String parameter.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        /// <param name="parameterName">The parameter name.</param>
        public static void ValidateString(string parameter, string parameterName)
        {
            // Rejects whitespace-only text as well, unlike ValidateStringWithWhitespace below.
            if (string.IsNullOrWhiteSpace(parameter))
            {
                // The message carries the parameter name, but ParamName on the exception is left
                // unset.
                throw new ArgumentException("Parameter " + parameterName + " can not be null, empty, or whitespace");
            }
        }

        /// <summary>
        ///     Validates the String parameter.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        /// <param name="parameterName">The parameter name.</param>
        public static void ValidateStringWithWhitespace(string parameter, string parameterName)
        {
            // Accepts whitespace-only values such as a single space; only null or empty are
            // rejected.
            if (string.IsNullOrEmpty(parameter))
            {
                throw new ArgumentException("Parameter " + parameterName + " can not be null, or empty.");
            }
        }

        /// <summary>
        ///     Validates the byte array parameter.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        /// <param name="parameterName">The parameter name.</param>
        public static void ValidateByteArray(byte[] parameter, string parameterName)
        {
            // A zero-length array is rejected the same as null.
            if (parameter == null || parameter.Length == 0)
            {
                throw new ArgumentException("Parameter " + parameterName + " can not be null or have a zero length.");
            }
        }
    }
}
