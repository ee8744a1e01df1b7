// Stand-in for the EnsureThat package, which the registry does not serve:
// the chained guards (Ensure.That(x, name).IsNotNull() ...) the parts call.
using System;
using System.Collections;

namespace EnsureThat
{
    public static class EnsureThatAnyExtensions
    {
        public static Param<T> IsNotNull<T>(this Param<T> param) where T : class
        {
            Ensure.Any.IsNotNull(param.Value, param.Name, param.OptsFn);
            return param;
        }

        public static Param<T> IsNotDefault<T>(this Param<T> param) where T : struct
        {
            Ensure.Any.IsNotDefault(param.Value, param.Name, param.OptsFn);
            return param;
        }
    }

    public static class EnsureThatGuidExtensions
    {
        public static Param<Guid> IsNotEmpty(this Param<Guid> param)
        {
            Ensure.Guid.IsNotEmpty(param.Value, param.Name, param.OptsFn);
            return param;
        }
    }

    public static class EnsureThatStringExtensions
    {
        public static Param<string> IsNotEmpty(this Param<string> param)
        {
            Ensure.Any.IsNotNull(param.Value, param.Name, param.OptsFn);
            if (param.Value.Length == 0)
            {
                throw Ensure.ExceptionFactory.ArgumentException(ExceptionMessages.Strings_IsNotEmpty_Failed, param.Name, param.OptsFn);
            }
            return param;
        }

        public static Param<string> IsNotNullOrWhiteSpace(this Param<string> param)
        {
            Ensure.Any.IsNotNull(param.Value, param.Name, param.OptsFn);
            if (string.IsNullOrWhiteSpace(param.Value))
            {
                throw Ensure.ExceptionFactory.ArgumentException(ExceptionMessages.Strings_IsNotNullOrWhiteSpace_Failed, param.Name, param.OptsFn);
            }
            return param;
        }

        /// <summary>Null, empty and whitespace-only strings throw (the callers rely on null throwing too).</summary>
        public static Param<string> IsNotEmptyOrWhiteSpace(this Param<string> param)
        {
            Ensure.Any.IsNotNull(param.Value, param.Name, param.OptsFn);
            if (string.IsNullOrWhiteSpace(param.Value))
            {
                throw Ensure.ExceptionFactory.ArgumentException(ExceptionMessages.Strings_IsNotEmptyOrWhiteSpace_Failed, param.Name, param.OptsFn);
            }
            return param;
        }
    }

    public static class EnsureThatComparableExtensions
    {
        public static Param<T> IsGt<T>(this Param<T> param, T limit) where T : IComparable<T>
        {
            if (param.Value.CompareTo(limit) <= 0)
            {
                throw Ensure.ExceptionFactory.ArgumentOutOfRangeException(
                    string.Format(ExceptionMessages.Comp_IsNotGt, param.Value, limit), param.Name, param.Value, param.OptsFn);
            }
            return param;
        }

        public static Param<T> IsInRange<T>(this Param<T> param, T min, T max) where T : IComparable<T>
        {
            if (param.Value.CompareTo(min) < 0 || param.Value.CompareTo(max) > 0)
            {
                throw Ensure.ExceptionFactory.ArgumentOutOfRangeException(
                    string.Format(ExceptionMessages.Comp_IsNotInRange, param.Value, min, max), param.Name, param.Value, param.OptsFn);
            }
            return param;
        }
    }

    public static class EnsureThatCollectionExtensions
    {
        public static Param<T> HasItems<T>(this Param<T> param) where T : class, IEnumerable
        {
            Ensure.Any.IsNotNull(param.Value, param.Name, param.OptsFn);
            var enumerator = param.Value.GetEnumerator();
            try
            {
                if (!enumerator.MoveNext())
                {
                    throw Ensure.ExceptionFactory.ArgumentException(ExceptionMessages.Collections_HasItemsFailed, param.Name, param.OptsFn);
                }
            }
            finally
            {
                (enumerator as IDisposable)?.Dispose();
            }
            return param;
        }
    }

    /// <summary>Direct guards: <c>EnsureArg.IsNotNull(value, nameof(value))</c> returns the value.</summary>
    public static class EnsureArg
    {
        public static T IsNotNull<T>(T value, [System.Runtime.CompilerServices.CallerArgumentExpression("value")] string paramName = null, OptsFn optsFn = null)
            where T : class
            => Ensure.Any.IsNotNull(value, paramName, optsFn);

        public static T IsNotDefault<T>(T value, [System.Runtime.CompilerServices.CallerArgumentExpression("value")] string paramName = null, OptsFn optsFn = null)
            where T : struct
            => Ensure.Any.IsNotDefault(value, paramName, optsFn);

        public static string IsNotNullOrWhiteSpace(string value, [System.Runtime.CompilerServices.CallerArgumentExpression("value")] string paramName = null, OptsFn optsFn = null)
            => Ensure.That(value, paramName, optsFn).IsNotNullOrWhiteSpace().Value;
    }
}
