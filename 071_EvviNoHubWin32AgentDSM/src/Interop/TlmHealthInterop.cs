/*
 * Wraps three exports of a native telemetry health library (start monitor, stop monitor, set
 * configuration) behind ITlmHealthInterop and turns every outcome into a bool. Each public method
 * calls its extern declaration directly, treats a native return code of 0 as success and any other
 * code as failure, and catches exceptions so none escapes from the native calls. The start method
 * needs a non-null callback and SetConfig needs non-blank JSON before native code is reached. No
 * state is kept beyond the injected logger.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;

namespace EvviNo.Hub.Win32Agent.DSM.Interop
{
    /// <summary>
    /// Interop implementation for TLM (Telemetry) Health Library
    /// Handles P/Invoke calls to the native telemetry health DLL
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class TlmHealthInterop : ITlmHealthInterop
    {
        /// <summary>
        /// DllImport resolves this library only when an extern is first called, so a missing or
        /// unloadable DLL appears as an exception inside the public methods, not at construction.
        /// </summary>
        private const string TlmHealthLibrary = "telemetryHealthDLL.dll";
        private readonly ILogger<TlmHealthInterop> logger;

        public TlmHealthInterop(ILogger<TlmHealthInterop> logger)
        {
            this.logger = logger;
        }

        /// <summary>
        /// Starts DEEM health monitor
        /// </summary>
        /// <returns>True if monitor started successfully, false otherwise</returns>
        public bool StartHealthMonitor(TlmHealthStatusCallback callback)
        {
            // A null callback is rejected here, before the native call, so this path never hands
            // the library a null function pointer; the caller just gets false.
            if (callback == null)
            {
                this.logger.LogError("Health monitor callback is null. Cannot start DEEM health monitor.");
                return false;
            }

            try
            {
                // The delegate is marshalled as a native function pointer, and IntPtr.Zero is
                // given as the user data, so no context value is supplied to the native side.
                int result = TlmhStartHealthMonitor(callback, IntPtr.Zero);
                // Only 0 counts as success; any other code, positive or negative, is logged with
                // its value and becomes false.
                if (result == 0)
                {
                    this.logger.LogInformation("DEEM health monitor started.");
                    return true;
                }

                this.logger.LogError("TlmhStartHealthMonitor failed with return code: {ReturnCode}", result);
                return false;
            }
            catch (DllNotFoundException ex)
            {
                // DllNotFoundException, EntryPointNotFoundException and BadImageFormatException
                // mean the library or its export could not be bound (no file, no such function, or
                // a DLL of the wrong format or bitness); they must precede the general Exception
                // handler, which C# requires for more specific catches.
                this.logger.LogError(ex, "TLM Health library could not be loaded for TlmhStartHealthMonitor.");
                return false;
            }
            catch (EntryPointNotFoundException ex)
            {
                this.logger.LogError(ex, "TLM Health library could not be loaded for TlmhStartHealthMonitor.");
                return false;
            }
            catch (BadImageFormatException ex)
            {
                this.logger.LogError(ex, "TLM Health library could not be loaded for TlmhStartHealthMonitor.");
                return false;
            }
            catch (Exception ex)
            {
                // Anything else thrown during the call lands here, so the method returns false
                // instead of throwing.
                this.logger.LogError(ex, "Exception occurred while calling TlmhStartHealthMonitor.");
                return false;
            }
        }

        /// <summary>
        /// Stops DEEM health monitor
        /// </summary>
        /// <returns>True if monitor stopped successfully, false otherwise</returns>
        public bool StopHealthMonitor()
        {
            try
            {
                int result = TlmhStopHealthMonitor();
                if (result == 0)
                {
                    this.logger.LogInformation("DEEM health monitor stopped.");
                    return true;
                }

                // Unlike start, a non-zero code from stop is logged only as a warning, though the
                // result is still false.
                this.logger.LogWarning("TlmhStopHealthMonitor returned code: {ReturnCode}", result);
                return false;
            }
            catch (DllNotFoundException ex)
            {
                // Load failures on stop are also warnings; only the unexpected-exception branch
                // below logs an error.
                this.logger.LogWarning(ex, "TLM Health library could not be loaded for TlmhStopHealthMonitor.");
                return false;
            }
            catch (EntryPointNotFoundException ex)
            {
                this.logger.LogWarning(ex, "TLM Health library could not be loaded for TlmhStopHealthMonitor.");
                return false;
            }
            catch (BadImageFormatException ex)
            {
                this.logger.LogWarning(ex, "TLM Health library could not be loaded for TlmhStopHealthMonitor.");
                return false;
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Exception occurred while calling TlmhStopHealthMonitor.");
                return false;
            }
        }

        /// <summary>
        /// Sets DEEM configuration using JSON string
        /// </summary>
        /// <param name="configJson">Configuration JSON string</param>
        /// <returns>Task that represents the asynchronous operation with boolean result</returns>
        public Task<bool> SetConfig(string configJson)
        {
            // Null, empty and whitespace-only strings are all rejected, so "   " returns false
            // without touching the library.
            if (string.IsNullOrWhiteSpace(configJson))
            {
                this.logger.LogError("Configuration JSON is null or empty. Cannot set DEEM config.");
                return Task.FromResult(false);
            }

            try
            {
                // The library receives raw UTF-8 bytes and a separate length, and GetBytes adds no
                // terminator, so the length is the byte count, not the character count: "{}" gives
                // 2 bytes, while "é" alone gives 2 bytes for 1 character.
                var configBytes = Encoding.UTF8.GetBytes(configJson);

                this.logger.LogDebug("Setting DEEM config. JSON size: {Size} bytes.", configBytes.Length);

                // The native call runs synchronously on the caller's thread; every return path
                // wraps its bool with Task.FromResult, so the returned task is already completed.
                int result = TlmhSetConfig(configBytes, configBytes.Length);

                if (result == 0)
                {
                    this.logger.LogInformation("Successfully set DEEM configuration via TLM Health library. JSON size: {Size} bytes", configBytes.Length);
                    return Task.FromResult(true);
                }

                this.logger.LogError("TlmhSetConfig failed with return code: {ReturnCode}", result);
                return Task.FromResult(false);
            }
            catch (DllNotFoundException ex)
            {
                this.logger.LogError(ex, "TLM Health library could not be loaded for TlmhSetConfig.");
                return Task.FromResult(false);
            }
            catch (EntryPointNotFoundException ex)
            {
                this.logger.LogError(ex, "TLM Health library could not be loaded for TlmhSetConfig.");
                return Task.FromResult(false);
            }
            catch (BadImageFormatException ex)
            {
                this.logger.LogError(ex, "TLM Health library could not be loaded for TlmhSetConfig.");
                return Task.FromResult(false);
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Exception occurred while calling TlmhSetConfig.");
                return Task.FromResult(false);
            }
        }


        #region TLM Health Library P/Invoke Declarations
        /// <summary>
        /// Starts health monitoring with the provided callback
        /// </summary>
        /// <param name="callback">Health status callback</param>
        /// <param name="userData">User data passed to callback</param>
        /// <returns>Return code from native library</returns>
        [DllImport(TlmHealthLibrary, CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        private static extern int TlmhStartHealthMonitor(TlmHealthStatusCallback callback, IntPtr userData);

        /// <summary>
        /// Stops health monitoring
        /// </summary>
        /// <returns>Return code from native library</returns>
        [DllImport(TlmHealthLibrary, CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        private static extern int TlmhStopHealthMonitor();

        /// <summary>
        /// Sets the unified configuration for the TLM Health Library
        /// </summary>
        /// <param name="json">Configuration JSON bytes</param>
        /// <param name="jsonSize">Size of JSON data in bytes</param>
        /// <returns>Return code from native library</returns>
        [DllImport(
            TlmHealthLibrary,
            CallingConvention = CallingConvention.Cdecl,
            SetLastError = true,
            CharSet = CharSet.Ansi)]
        private static extern int TlmhSetConfig(
            [In, MarshalAs(UnmanagedType.LPArray)] byte[] json,
            int jsonSize);
        #endregion
    }
}
