using System;
using System.Diagnostics;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using EvviNo.Hub.Common;

namespace EvviNo.Hub.Common.Extensions
{
    /// <summary>
    ///     Extension methods on the "hot spot" File for common functionality that needs to be available on all platforms.
    /// </summary>
    public static class CommonExtensions
    {
        /// <summary>
        /// Matching is done on the lower-cased input, so entries here must stay lower case. IsSet
        /// reads only this set, and TryConvert reads both sets for bool.
        /// </summary>
        private static readonly string[] BoolTrueStringSet = { "y", "true", "yes", "1" };
        private static readonly string[] BoolFalseStringSet = { "n", "false", "no", "0" };

        /// <summary>
        /// Extension method that converts a string value to enum.
        /// </summary>
        public static T ToEnum<T>(this string value, bool ignoreCase = true)
        {
            // Enum.Parse also accepts numeric text such as "5". Null, empty or unknown names throw
            // and fall through to default(T). For IpcTypes that default is InstallProfile (0), not
            // None.
            try
            {
                var parsed = (T)Enum.Parse(typeof(T), value, ignoreCase);
                // Numeric strings parse even when no member has that value, so IsDefined rejects
                // them.
                return Enum.IsDefined(typeof(T), parsed) ? parsed : default;
            }
            catch (Exception)
            {
                // Nothing to do, simply return default(T) below (SonarQube). Yes, intentionally assigning default(T) for robustness.
            }

            return default;
        }

        /// <summary>
        /// True for null, for "" and for any text that parses to the all-zero Guid. Text that is
        /// not a Guid at all gives false.
        /// </summary>
        public static bool IsNullOrEmptyOrEmptyGuid(this string value) => string.IsNullOrEmpty(value) || (Guid.TryParse(value, out var guidValue) && guidValue == Guid.Empty);

        /// <summary>
        /// Extension method that converts a string value to enum and return default value if not able to convert
        /// </summary>
        public static T ToEnum<T>(this string value, T defaultValue, bool ignoreCase = true)
        {
            try
            {
                var parsed = (T)Enum.Parse(typeof(T), value, ignoreCase);
                // Undefined numeric values give the caller's fallback rather than an undefined
                // member.
                return Enum.IsDefined(typeof(T), parsed) ? parsed : defaultValue;
            }
            catch (Exception)
            {
                // Nothing to do, simply return defaultValue below (SonarQube).
            }

            return defaultValue;
        }

        public static bool TryParseEnum<T>(this string value, out T result, bool ignoreCase = true)
        {
            try
            {
                result = (T)Enum.Parse(typeof(T), value, ignoreCase);
                // When this returns false for an undefined number, result still holds that parsed
                // undefined value.
                return Enum.IsDefined(typeof(T), result);
            }
            catch (Exception)
            {
                // Nothing to do, simply return default(T) below (SonarQube).
            }

            // Assign default(T) for robustness.
            result = default;
            return false;
        }

        /// <summary>
        /// The task completes with true once the token is canceled, and it never completes for a
        /// token that cannot be canceled. It never faults or reports canceled.
        /// </summary>
        public static Task WhenCanceled(this CancellationToken cancellationToken)
        {
            var tcs = new TaskCompletionSource<bool>();
            // If the token is already canceled, Register runs the callback at once, so the
            // returned task is already complete.
            cancellationToken.Register(s =>
            {
                try
                {
                    ((TaskCompletionSource<bool>)s).TrySetResult(true);
                }
                catch (Exception)
                {
                    // Nothing to do, simply ignore here (SonarQube).
                }
            }, tcs);

            return tcs.Task;
        }

        /// <summary>
        /// Same as the token overload, but reads the token from the source. The source must not be
        /// disposed yet, or reading Token throws.
        /// </summary>
        public static Task WhenCanceled(this CancellationTokenSource cancellationToken)
        {
            var tcs = new TaskCompletionSource<bool>();
            var ctoken = cancellationToken.Token;
            ctoken.Register(s =>
            {
                try
                {
                    ((TaskCompletionSource<bool>)s).TrySetResult(true);
                }
                catch (Exception)
                {
                    // Nothing to do, simply ignore here (SonarQube).
                }
            }, tcs);

            return tcs.Task;
        }

        /// <summary>
        /// Waits for the associated process to exit, or for a time out.
        /// </summary>
        /// <returns><see langword="true"/> if the associated process has exited, <see langword="false"/> if the timeout has elapsed.</returns>
        public static async Task<bool> WaitForExitAsync(this Process process, int milliseconds)
        {
            // The wait is bounded by a source that cancels itself after the given milliseconds. A
            // negative value other than -1 makes its constructor throw.
            try
            {
                using (var cancellation = new CancellationTokenSource(milliseconds))
                {
                    await process.WaitForExitAsync(cancellation.Token).ConfigureAwait(false);
                    return true;
                }
            }
            catch (OperationCanceledException)
            {
                return false;
            }
        }

        /// <summary>
        /// Asynchronously waits for the associated process to exit.
        /// </summary>
        /// <param name="process"></param>
        /// <param name="cancellationToken">A token to cancel the asynchronous wait.</param>
        /// <remarks>
        /// <para>
        /// <paramref name="process"/> <see cref="Process.EnableRaisingEvents"/> is set to <c>true</c> by a call to this method.
        /// </para>
        /// <para>
        /// If <paramref name="process"/> has already exited when this method is called, the method returns a completed task synchronously.
        /// </para>
        /// </remarks>
        /// <exception cref="ArgumentNullException"/>
        /// <exception cref="InvalidOperationException">Process has no associated unmanaged process handle.</exception>
        /// <exception cref="InvalidOperationException">Exited event cannot be subscribed since set of available processes changes frequently.</exception>
        /// <exception cref="OperationCanceledException"/>
        public static async Task WaitForExitAsync(this Process process, CancellationToken cancellationToken = default)
        {
            // Id 0 cannot be checked directly, so the handle is read to confirm a process is
            // attached.
            if (process.Id == 0)
            {
                // This is an informational access only.
                _ = process.Handle;
                if (process.Handle == IntPtr.Zero)
                {
                    throw new InvalidOperationException("No assiciated process");
                }
            }

            // An already exited process still completes, even when the token is canceled.
            if (!process.HasExited)
            {
                cancellationToken.ThrowIfCancellationRequested();
            }

            // Exited is raised only once EnableRaisingEvents is true, so this must happen before
            // subscribing.
            try
            {
                process.EnableRaisingEvents = true;
            }
            catch (InvalidOperationException)
            {
                // NOTE: According to EnableRaisingEvents method declaration, "this" captured process does not exist already or hasn't been started yet.
                // NOTE: Decided thou to handle just the situation when the process is over already.
                if (process.HasExited)
                {
                    return;
                }
                else
                {
                    throw;
                }
            }

            // RunContinuationsAsynchronously keeps the awaiting code off the thread that raises
            // Exited.
            var tcs = new TaskCompletionSource<object>(TaskCreationOptions.RunContinuationsAsynchronously);
            void Handle(object _, EventArgs __) => tcs.TrySetResult(null);

            process.Exited += Handle;

            try
            {
                // This is checked again after subscribing, because the process may have exited
                // before the handler was attached and Exited would not be seen.
                if (!process.HasExited)
                {
                    using (cancellationToken.Register(() => tcs.TrySetCanceled()))
                    {
                        await tcs.Task.ConfigureAwait(false);
                    }
                }
            }
            finally
            {
                // The handler is always removed, even on cancellation, so the process holds no
                // reference to this call's state.
                process.Exited -= Handle;
            }
        }

        /// <summary>
        /// Convert a String value to a Bool value with the following interpretations:
        /// String.Empty = false;
        /// y,Y,Yes,YES,true,True,TRUE,1 = true;
        /// any other string value = false.
        /// </summary>
        public static bool IsSet(this string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return false;
            }

            // Invariant lowering makes "YES" and "True" match regardless of the current culture.
            var lowerValue = value.ToLowerInvariant();
            return Array.IndexOf(BoolTrueStringSet, lowerValue) >= 0;
        }

        /// <summary>
        /// Retrieves the value from the container object.
        /// </summary>
        /// <typeparam name="T">The type of the result object.</typeparam>
        /// <param name="o">The container containing the data.</param>
        /// <param name="name">The name of the value to retrieve.</param>
        /// <param name="defaultValue">The default value if the value is not found.</param>
        /// <returns>The object cast to T or the defaultValue.</returns>
        public static T GetValue<T>(this IObjectMap o, string name, T defaultValue)
        {
            // Errors are swallowed here; the 4-argument overload wraps them when asked.
            return o.GetValue(name, defaultValue, false);
        }

        /// <summary>
        /// Retrieves the value from the container object.
        /// </summary>
        /// <typeparam name="T">The type of the result object.</typeparam>
        /// <param name="o">The container containing the data.</param>
        /// <param name="name">The name of the value to retrieve.</param>
        /// <param name="defaultValue">The default value if the value is not found.</param>
        /// <param name="throwOnError">Specifiy if an exception should be thrown on error.</param>
        /// <returns>The object cast to T or the defaultValue.</returns>
        public static T GetValue<T>(this IObjectMap o, string name, T defaultValue, bool throwOnError)
        {
            try
            {
                // A null value or a failed conversion gives defaultValue without any error.
                var value = o.GetValue(name);
                if (value != null && value.TryConvert<T>(out var t))
                {
                    return t;
                }
            }
            catch (Exception ex)
            {
                if (throwOnError)
                {
                    // Only the text of the original exception is kept; the inner exception object
                    // is not attached.
                    throw new InvalidOperationException($"{ex}");
                }
            }
            return defaultValue;
        }

        /// <summary>
        /// Attempt to convert the data object to the target type, using appropriate conversion rules.
        /// </summary>
        /// <typeparam name="T">The target type of the conversion.</typeparam>
        /// <param name="data">The data to convert.</param>
        /// <param name="result">The converted value.</param>
        /// <returns>True if the conversion succeeds; false, otherwise.</returns>
        public static bool TryConvert<T>(this object data, out T result)
        {
            // result is default(T) on every false return except an undefined numeric enum.
            result = default;

            try
            {
                // This is checked first, so data already of type T is returned as is and never
                // passes through the string rules below.
                if (data is T dataResult)
                {
                    result = dataResult;
                    return true;
                }

                if (data == null)
                {
                    // Null converts only to reference or Nullable types. It is reported as success
                    // with a null result.
                    return default(T) == null;
                }

                if (typeof(T).IsEnum && data is string enumString)
                {
                    return enumString.TryParseEnum(out result);
                }

                if (typeof(T) == typeof(bool) && data is string dataString)
                {
                    // Recognised false words ("n", "false", "no", "0") also succeed. Any other
                    // text yields result false with a false return.
                    var isSet = dataString.IsSet();
                    TryConvert(isSet, out result);
                    return isSet || Array.IndexOf(BoolFalseStringSet, dataString.ToLowerInvariant()) >= 0;
                }

                if (typeof(T) == typeof(int))
                {
                    if (data is string intString)
                    {
                        // int.Parse throws on bad text, and the outer catch turns that into false.
                        TryConvert(int.Parse(intString), out result);
                        return true;
                    }
                }
                else if (typeof(T) == typeof(DateTimeOffset))
                {
                    if (data is string dateTimeOffsetString)
                    {
                        TryConvert(DateTimeOffset.Parse(dateTimeOffsetString), out result);
                        return true;
                    }
                }
                else if (typeof(T) == typeof(DateTime))
                {
                    if (data is string dateTimeString)
                    {
                        // Parses with the invariant culture, unlike the DateTimeOffset and
                        // TimeSpan branches, which use the current culture.
                        if (DateTime.TryParse(dateTimeString, CultureInfo.InvariantCulture, DateTimeStyles.None, out var dateTime))
                        {
                            TryConvert(dateTime, out result);
                            return true;
                        }
                        return false;
                    }
                }
                else if (typeof(T) == typeof(TimeSpan))
                {
                    if (data is string timeSpanString)
                    {
                        TryConvert(TimeSpan.Parse(timeSpanString), out result);
                        return true;
                    }
                }
                else if (typeof(T) == typeof(JObject))
                {
                    if (data is string jObjString)
                    {
                        TryConvert(JObject.Parse(jObjString), out result);
                        return true;
                    }
                    else if (!(data is JObject))
                    {
                        return false;
                    }
                }
                else if (data is JObject jobj)
                {
                    result = jobj.ToObject<T>();
                    return true;
                }
                else if (typeof(T) == typeof(byte[]))
                {
                    if (data is string bytesAsBase64EncodedString)
                    {
                        TryConvert(Convert.FromBase64String(bytesAsBase64EncodedString), out result);
                        return true;
                    }
                    return false;
                }
                else if (typeof(T) == typeof(string))
                {
                    if (data is DateTime localOrUtcDateTime)
                    {
                        // "u" appends Z without converting, so only Local values are shifted to
                        // UTC first. Unspecified values are written as if they were already UTC.
                        var isLocal = localOrUtcDateTime.Kind == DateTimeKind.Local;
                        TryConvert(isLocal ? localOrUtcDateTime.ToUniversalTime().ToString("u", CultureInfo.InvariantCulture) : localOrUtcDateTime.ToString("u"), out result);
                    }
                    else if (data is DateTimeOffset dateTimeOffset)
                    {
                        TryConvert(dateTimeOffset.ToString("u", CultureInfo.InvariantCulture), out result);
                    }
                    else if (data is byte[] binaryData)
                    {
                        TryConvert(Convert.ToBase64String(binaryData), out result);
                    }
                    else
                    {
                        // Any other value goes through its ToString for the current culture.
                        TryConvert(String.Format("{0}", data), out result);
                    }
                    return true;
                }

                // Direct type cast.
                result = (T)data;
                return true;
            }
            catch
            {
                // Conversion failed.
            }
            return false;
        }

        /// <summary>
        /// Cast the value to T
        /// </summary>
        /// <typeparam name="T"> The target object type cast. </typeparam>
        /// <param name="value"> The value to convert. </param>
        /// <returns> The converted value. </returns>
        public static T CastTo<T>(this object value)
        {
            // This throws InvalidCastException or NullReferenceException like an ordinary cast;
            // unlike TryConvert, it applies no conversion.
            return (T)value;
        }

        /// <summary>
        /// Generate a random Number between the minValue and the maxValue
        /// </summary>
        /// <param name="random"></param>
        /// <param name="minValue">minimum Value for the random Number</param>
        /// <param name="maxValue">maximum Value for the random Number</param>
        /// <returns> An Integer </returns>
        public static int GetRandomNumber(this RandomNumberGenerator random, int minValue, int maxValue)
        {
            // Any invalid bounds return 0, which cannot be told apart from a real 0 when minValue
            // is 0.
            if (minValue >= 0 && maxValue > 0 && minValue < maxValue)
            {
                ulong randomValue;
                // Generate again until a non-zero value is obtained.
                do
                {
                    randomValue = BitConverter.ToUInt64(GenerateRandomBytes(random, 8), 0);
                } while (randomValue == 0);


                // Both bounds are inclusive. For example, min 1 and max 6 give range 6; a value of
                // 0..5 after the modulo gives 1..6.
                var range = maxValue - minValue + 1;
                randomValue %= (ulong)range;
                return (int)((long)randomValue + minValue);
            }

            return 0;
        }

        /// <summary>
        /// Generates random Number.
        /// </summary>
        /// <param name="random"></param>
        /// <returns> Unsigned Integer</returns>
        public static uint GetRandomNumber(this RandomNumberGenerator random)
        {
            // Covers the full uint range, 0 included, with no rejection step.
            return BitConverter.ToUInt32(GenerateRandomBytes(random, 4), 0);
        }

        /// <summary>
        /// Generates the random bytes with the specified Number of Bytes.
        /// </summary>
        /// <param name="bytesNumber">The bytes number.</param>
        /// <returns>Array of Bytes</returns>
        private static byte[] GenerateRandomBytes(RandomNumberGenerator random, int bytesNumber)
        {
            byte[] buffer = new byte[bytesNumber];
            random.GetBytes(buffer);
            return buffer;
        }
    }
}
