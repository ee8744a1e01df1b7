/*
 * Carries the outcome of an operation: a success flag, an error message, the value, an optional
 * failed value and a lazily computed explanation. The static Result class offers Ok and Fail
 * shortcuts over the constructors.
 */
using System;

namespace LanvaRen.UEM.RulesEngine
{
    public class Result<T>
    {
        public Result(T value, bool success, string error)
        {
            Value = value;
            Success = success;
            Error = error;
            // Defaulting to a method that returns null keeps Explain itself non-null, so callers
            // can invoke it without a null check.
            Explain = GetDefaultDebugInfo;
            // Overloads without a failed value leave FailedValue at its default, for example null
            // for reference types or 0 for int.
            this.FailedValue = default(T);
        }

        public Result(T value, bool success, string error, Func<string> explain)
        {
            Value = value;
            Success = success;
            Error = error;
            Explain = explain ?? GetDefaultDebugInfo;
            this.FailedValue = default(T);
        }

        public Result(T value, T failedValue, bool success, string error)
        {
            Value = value;
            FailedValue = failedValue;
            Success = success;
            Error = error;
            Explain = GetDefaultDebugInfo;
        }

        public Result(T value, T failedValue, bool success, string error, Func<string> explain)
        {
            Value = value;
            FailedValue = failedValue;
            Success = success;
            Error = error;
            Explain = explain ?? GetDefaultDebugInfo;
        }
        
        public bool Success { get; private set; }
        public string Error { get; private set; }

        public Func<string> Explain { get; private set; }
        /// <summary>
        /// Derived from Success on each read, so the two can never disagree.
        /// </summary>
        public bool Failure => !Success;
        public T Value { get; private set; }
        public T FailedValue { get; private set; }

        private string GetDefaultDebugInfo()
        {
            return null;
        }
        
    }

    // Factory methods for Result creation
    public static class Result
    {
        public static Result<T> Fail<T>(T value, T failedValue, string message, Func<string> explain = null)
        {
            return new Result<T>(value, failedValue, success: false, message, explain);
        }

        public static Result<T> Fail<T>(T value, string message, Func<string> explain = null)
        {
            return new Result<T>(value, success: false, message, explain);
        }

        public static Result<T> Ok<T>(T value, Func<string> explain = null)
        {
            // Success results carry an empty string as Error, not null.
            return new Result<T>(value, success: true, string.Empty, explain);
        }
    }
}
