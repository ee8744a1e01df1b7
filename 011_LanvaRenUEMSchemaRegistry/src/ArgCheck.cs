using System;
using System.Collections.Generic;
using System.Linq;

#nullable enable

namespace LanvaRen.UEM.SchemaRegistry
{
    internal static class ArgCheck
    {
        internal static void ThrowIfNull<T>(
#if NET8_0_OR_GREATER
            [System.Diagnostics.CodeAnalysis.NotNull]
#endif
            T argument, string paramName)
        {
            if (argument is null)
            {
                throw new ArgumentNullException(paramName);
            }
        }

        internal static void ThrowIfNullOrWhiteSpace(
#if NET8_0_OR_GREATER
            [System.Diagnostics.CodeAnalysis.NotNull]
#endif
            string? argument, string paramName)
        {
            ThrowIfNull(argument, paramName);

            if (string.IsNullOrWhiteSpace(argument))
            {
                throw new ArgumentException($"The specified string must not be empty, or consist only of white-space characters.", paramName);
            }
        }

        internal static void ThrowIfNullOrEmpty(
#if NET8_0_OR_GREATER
            [System.Diagnostics.CodeAnalysis.NotNull]
#endif
            string? argument, string paramName)
        {
            ThrowIfNull(argument, paramName);

            if (string.IsNullOrEmpty(argument))
            {
                throw new ArgumentException($"The specified string must not be empty.", paramName);
            }
        }

        internal static void ThrowIfNullOrEmpty<TItem>(
#if NET8_0_OR_GREATER
            [System.Diagnostics.CodeAnalysis.NotNull]
#endif
            IEnumerable<TItem>? argument, string paramName)
        {
            ThrowIfNull(argument, paramName);

            if ((argument is IReadOnlyCollection<TItem> items && items.Count == 0) || !argument!.Any())
            {
                throw new ArgumentException($"The specified collection must not be empty.", paramName);
            }
        }

        internal static void ThrowIfNegativeOrZero(long argument, string paramName)
        {
            if (argument <= 0)
            {
                throw new ArgumentOutOfRangeException(paramName, argument, "The specified value must be greater than zero.");
            }
        }

        internal static void ThrowIfNegativeOrZero(ulong argument, string paramName)
        {
            if (argument <= 0)
            {
                throw new ArgumentOutOfRangeException(paramName, argument, "The specified value must be greater than zero.");
            }
        }

        internal static void ThrowIfNotAssignable<T>(
#if NET8_0_OR_GREATER
            [System.Diagnostics.CodeAnalysis.NotNull]
#endif
            Type expectedBaseType)
        {
            ThrowIfNotAssignable(typeof(T), expectedBaseType);
        }

        internal static void ThrowIfNotAssignable(
#if NET8_0_OR_GREATER
            [System.Diagnostics.CodeAnalysis.NotNull]
#endif
            Type? argType,
#if NET8_0_OR_GREATER
            [System.Diagnostics.CodeAnalysis.NotNull]
#endif
            Type expectedBaseType)
        {
            ThrowIfNull(argType, nameof(argType));
            ThrowIfNull(expectedBaseType, nameof(expectedBaseType));

            if (!expectedBaseType.IsAssignableFrom(argType))
            {
                throw new ArgumentException($"Type '{argType}' must be assignable to '{expectedBaseType}'.");
            }
        }

        internal static void ThrowIfAssignable<T>(
#if NET8_0_OR_GREATER
            [System.Diagnostics.CodeAnalysis.NotNull]
#endif
            params Type[] invalidBaseTypes)
        {
            ThrowIfNull(invalidBaseTypes, nameof(invalidBaseTypes));

            for (int i = 0; i < invalidBaseTypes.Length; i++)
            {
                Type invalidBaseType = invalidBaseTypes[i];
                if (invalidBaseType.IsGenericTypeDefinition)
                {
                    var type = typeof(T);
                    if (type.IsGenericType)
                    {
                        var definition = type.GetGenericTypeDefinition();
                        if (invalidBaseType == definition)
                        {
                            throw new ArgumentException($"Type '{typeof(T)}' is not supported.");
                        }
                    }
                }
                else if (invalidBaseType.IsAssignableFrom(typeof(T)))
                {
                    throw new ArgumentException($"Type '{typeof(T)}' is not supported.");
                }
            }
        }

        internal static void ThrowIfNotDefined<T>(T argument, string paramName) where T : struct, Enum
        {
            if (!Enum.IsDefined(typeof(T), argument))
            {
                throw new ArgumentOutOfRangeException(paramName, argument, $"The specified value is not defined.");
            }
        }

        internal static void ThrowIfDefault<T>(T argument, string paramName) where T : struct
        {
            if (((argument as IEquatable<T>)?.Equals(default(T)) == true) || argument.Equals(default(T)))
            {
                throw new ArgumentException($"The specified value is not valid.", paramName);
            }
        }

        internal static void ThrowIfNotEqual<T>(T argument,
#if NET8_0_OR_GREATER
            [System.Diagnostics.CodeAnalysis.NotNull]
#endif
            T expected, string paramName)
        {
            ThrowIfNull(expected, nameof(expected));

            if (((expected as IEquatable<T>)?.Equals(argument) == false) || !expected!.Equals(argument))
            {
                throw new ArgumentException($"The specified value must be equal to '{expected}'.", paramName);
            }
        }
    }
}
