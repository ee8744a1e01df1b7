// Stand-in for the EnsureThat package, which the registry does not serve:
// only the members the parts call, written from those callers.
using System;

namespace EnsureThat
{
    /// <summary>Builds an options value for a guard, e.g. <c>options => options.WithMessage("...")</c>.</summary>
    public delegate EnsureOptions OptsFn(EnsureOptions options);

    /// <summary>Options of one guard call: a custom message replaces the default one.</summary>
    public struct EnsureOptions
    {
        public string CustomMessage { get; private set; }

        public EnsureOptions WithMessage(string message)
        {
            CustomMessage = message;
            return this;
        }
    }

    /// <summary>A value under guard together with its parameter name.</summary>
    public readonly struct Param<T>
    {
        public readonly string Name;
        public readonly T Value;
        public readonly OptsFn OptsFn;

        public Param(string name, T value, OptsFn optsFn = null)
        {
            Name = name;
            Value = value;
            OptsFn = optsFn;
        }
    }

    public static class Ensure
    {
        public static readonly AnyArg Any = new AnyArg();
        public static readonly GuidArg Guid = new GuidArg();
        public static readonly ExceptionFactory ExceptionFactory = new ExceptionFactory();

        public static Param<T> That<T>(T value, [System.Runtime.CompilerServices.CallerArgumentExpression("value")] string name = null, OptsFn optsFn = null)
            => new Param<T>(name, value, optsFn);

        public static Param<T> Param<T>(T value, [System.Runtime.CompilerServices.CallerArgumentExpression("value")] string name = null, OptsFn optsFn = null)
            => new Param<T>(name, value, optsFn);
    }

    public sealed class AnyArg
    {
        public T IsNotNull<T>(T value, [System.Runtime.CompilerServices.CallerArgumentExpression("value")] string paramName = null, OptsFn optsFn = null)
            where T : class
        {
            if (value == null)
            {
                throw Ensure.ExceptionFactory.ArgumentNullException(ExceptionMessages.Common_IsNotNull_Failed, paramName, optsFn);
            }
            return value;
        }

        public T IsNotDefault<T>(T value, [System.Runtime.CompilerServices.CallerArgumentExpression("value")] string paramName = null, OptsFn optsFn = null)
            where T : struct
        {
            if (default(T).Equals(value))
            {
                throw Ensure.ExceptionFactory.ArgumentException(ExceptionMessages.ValueTypes_IsNotDefault_Failed, paramName, optsFn);
            }
            return value;
        }
    }

    public sealed class GuidArg
    {
        public System.Guid IsNotEmpty(System.Guid value, [System.Runtime.CompilerServices.CallerArgumentExpression("value")] string paramName = null, OptsFn optsFn = null)
        {
            if (value == System.Guid.Empty)
            {
                throw Ensure.ExceptionFactory.ArgumentException(ExceptionMessages.Guids_IsNotEmpty_Failed, paramName, optsFn);
            }
            return value;
        }
    }

    public sealed class ExceptionFactory
    {
        public Exception ArgumentException(string defaultMessage, string paramName, OptsFn optsFn = null)
            => new ArgumentException(MessageOf(defaultMessage, optsFn), paramName);

        public Exception ArgumentNullException(string defaultMessage, string paramName, OptsFn optsFn = null)
            => new ArgumentNullException(paramName, MessageOf(defaultMessage, optsFn));

        public Exception ArgumentOutOfRangeException<TValue>(string defaultMessage, string paramName, TValue value, OptsFn optsFn = null)
            => new ArgumentOutOfRangeException(paramName, value, MessageOf(defaultMessage, optsFn));

        private static string MessageOf(string defaultMessage, OptsFn optsFn)
            => optsFn?.Invoke(new EnsureOptions()).CustomMessage ?? defaultMessage;
    }

    public static class ExceptionMessages
    {
        public const string Common_IsNotNull_Failed = "Value can not be null.";
        public const string ValueTypes_IsNotDefault_Failed = "Value can not be default.";
        public const string Guids_IsNotEmpty_Failed = "Value can not be an empty Guid.";
        public const string Strings_IsNotEmpty_Failed = "Empty string is not allowed.";
        public const string Strings_IsNotNullOrWhiteSpace_Failed = "The string can not be null, empty or whitespace.";
        public const string Strings_IsNotEmptyOrWhiteSpace_Failed = "The string can not be empty or whitespace.";
        public const string Comp_IsNotGt = "Value '{0}' is not greater than limit '{1}'.";
        public const string Comp_IsNotInRange = "Value '{0}' is not within the range '{1}'-'{2}'.";
        public const string Collections_HasItemsFailed = "Empty collection is not allowed.";
        public const string Collections_Any_Failed = "An item of the collection matches the predicate.";
    }
}

namespace System.Runtime.CompilerServices
{
    // netstandard2.0 lacks this attribute; the compiler honours it by name, so a guard called
    // without a name still reports the caller's argument.
    [AttributeUsage(AttributeTargets.Parameter, AllowMultiple = false, Inherited = false)]
    internal sealed class CallerArgumentExpressionAttribute : Attribute
    {
        public CallerArgumentExpressionAttribute(string parameterName)
        {
            ParameterName = parameterName;
        }

        public string ParameterName { get; }
    }
}
