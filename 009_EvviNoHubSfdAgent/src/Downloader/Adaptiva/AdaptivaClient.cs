/*
 * Locates the native Adaptiva API Foundry library, loads it once per process, and wraps its entry
 * points as named workflow calls for client activation, client type, server binding and content
 * download. The install directory comes from the ADAPTIVACLIENT environment variable, or from the
 * client's registry key if that variable is empty. That key is also read by the activity check.
 * The library handle and the two function delegates are static, so every instance shares one load,
 * guarded by a lock. Every public operation calls LoadAdaptivaClientApi first, then ApiExecute,
 * which passes a flat name/value string array to the native call and deserializes the returned
 * result handle.
 */
namespace EvviNo.Hub.SfdAgent.Downloader.Adaptiva
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Runtime.InteropServices;
    using Microsoft.Win32;
    using EvviNo.Hub.SfdAgent.Common;
    using EvviNo.Hub.SfdAgent.Diagnostics;
    using EvviNo.Hub.SfdAgent.Interop.Windows;

    public class AdaptivaClient : IAdaptivaClient
    {
        /// <summary>
        /// Registry value under the client key whose boolean is read by IsActive and only logged.
        /// </summary>
        private const string OnesiteValueName = "license.onesitev";
        private const string PathValueName = "slm.installation_path";
        private const string AdaptivaClientKey = @"Adaptiva\client";

        /// <summary>
        /// Chosen by OS bitness, not process bitness: on a 64-bit OS this is
        /// Software\WOW6432Node\Adaptiva\client, otherwise Software\Adaptiva\client, always opened
        /// under HKLM.
        /// </summary>
        private static readonly string ClientKeyPath =
            (Environment.Is64BitOperatingSystem ? @"Software\WOW6432Node\" : @"Software\") + AdaptivaClientKey;

        /// <summary>
        /// Serializes the one-time native load so that concurrent callers cannot load the library
        /// or bind delegates twice.
        /// </summary>
        private static readonly object LoadLock = new object();
        private static SafeLibraryHandle libraryHandle;

        private static AdaptivaApiFreeExecutionResultHandler ApiFreeExecutionResultHandler { get; set; }
        private static AdaptivaApiExecuteHandler ApiExecuteHandler { get; set; }
        /// <summary>
        /// Passed to the native call as timeoutMillis; it stays 0 until SetApiTimeout is called,
        /// and is shared by all instances.
        /// </summary>
        private static int ApiTimeout { get; set; }

        /// <summary>
        /// Loads the DLL and binds ApiFreeExecutionResult and ApiExecute. It returns true at once
        /// if this already succeeded, and retries on each call after a failure.
        /// </summary>
        public bool LoadAdaptivaClientApi()
        {
            lock (LoadLock)
            {
                // A non-null ApiExecuteHandler is the "loaded" flag. It is assigned last, so it is
                // set only after both exports have resolved.
                if (ApiExecuteHandler != null)
                {
                    return true;
                }

                try
                {
                    if (!GetAdaptivaApiFoundryDllPath(out string apiFoundryDllPath))
                    {
                        Logger.TraceSource.Error("GetAdaptivaApiFoundryDllPath failed.");
                        return false;
                    }

                    Logger.TraceSource.Information("Load Adaptiva Api Foundry dll from " + apiFoundryDllPath);
                    if (!Libraries.IsAvailable(apiFoundryDllPath, ref libraryHandle))
                    {
                        Logger.TraceSource.Error(
                            $"Loading AdaptivaApiFoundry.DLL failed {Marshal.GetLastWin32Error()}");
                        return false;
                    }

                    if (!Libraries.IsApiAvailable(libraryHandle, "ApiFreeExecutionResult",
                            out IntPtr ptrApiFreeExecutionResultHandler))
                    {
                        Logger.TraceSource.Error(
                            $"GetProcAddress(ApiFreeExecutionResult) {Marshal.GetLastWin32Error()}");
                        // On a missing export the handle is disposed, so the next call starts the
                        // load again from scratch.
                        libraryHandle.Dispose();
                        return false;
                    }

                    ApiFreeExecutionResultHandler =
                        (AdaptivaApiFreeExecutionResultHandler)Marshal.GetDelegateForFunctionPointer(
                            ptrApiFreeExecutionResultHandler, typeof(AdaptivaApiFreeExecutionResultHandler));

                    if (!Libraries.IsApiAvailable(libraryHandle, "ApiExecute",
                            out IntPtr ptrApiExecuteHandler))
                    {
                        Logger.TraceSource.Error(
                            $"GetProcAddress(ApiExecute) {Marshal.GetLastWin32Error()}");
                        libraryHandle.Dispose();
                        return false;
                    }

                    ApiExecuteHandler = (AdaptivaApiExecuteHandler)Marshal.GetDelegateForFunctionPointer(
                        ptrApiExecuteHandler, typeof(AdaptivaApiExecuteHandler));
                    return true;
                }
                catch (Exception ex)
                {
                    Logger.TraceSource.Error(ex);
                    // The handle may still be null if the exception happened before or during the
                    // library load.
                    libraryHandle?.Dispose();
                    return false;
                }
            }
        }

        /// <summary>
        /// Builds the path as installDir\bin\x64\AdaptivaApiFoundry.dll on a 64-bit OS, or bin\x86
        /// otherwise. It succeeds only if that file exists. For example, D becomes
        /// D\bin\x64\AdaptivaApiFoundry.dll.
        /// </summary>
        public bool GetAdaptivaApiFoundryDllPath(out string apiFoundryDllPath)
        {
            apiFoundryDllPath = null;
            var installDir = Environment.GetEnvironmentVariable("ADAPTIVACLIENT");
            if (string.IsNullOrEmpty(installDir))
            {
                // A missing or empty environment variable is logged as an error, but it is not
                // fatal: the registry fallback follows.
                Logger.TraceSource.Error(
                    "Failed to read env var ADAPTIVACLIENT. Try to read install path from registry");
                if (!ReadAdaptivaInstallDirFromReg(out installDir))
                {
                    Logger.TraceSource.Error("Failed to read Adaptiva install dir from registry.");
                    return false;
                }
            }

            // ADAPTIVACLIENT may contain enclosing quotes that need to be trimmed:
            // e.g. ADAPTIVACLIENT="C:\Program Files\Adaptiva\ClientX"
            installDir = installDir.Trim('\"');


            if (Environment.Is64BitOperatingSystem)
            {
                apiFoundryDllPath = Path.Combine(installDir,
                    @"bin\x64\AdaptivaApiFoundry.dll");
            }
            else
            {
                apiFoundryDllPath = Path.Combine(installDir,
                    @"bin\x86\AdaptivaApiFoundry.dll");
            }

            if (!File.Exists(apiFoundryDllPath))
            {
                Logger.TraceSource.Error($"File {apiFoundryDllPath} does not exists!");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Reads the install directory from the slm.installation_path value. The key is disposed on
        /// both the success path and the failure path.
        /// </summary>
        public bool ReadAdaptivaInstallDirFromReg(out string installDir)
        {
            if (!GetClientRegistryKey(out RegistryKey key))
            {
                installDir = null;
                return false;
            }

            using (key)
            {
                if (!key.GetValue(PathValueName, out installDir))
                {
                    Logger.TraceSource.Error("GetValue slm.installation_path failed.");
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// On success the caller owns the returned key and must dispose it. expectPresent changes
        /// only the log level when the key is absent, letting IsActive probe quietly.
        /// </summary>
        public bool GetClientRegistryKey(out RegistryKey key, bool expectPresent = true)
        {
            key = Registry.LocalMachine.OpenSubKey(ClientKeyPath, RegistryKeyPermissionCheck.ReadSubTree);
            if (key == null)
            {
                if (expectPresent)
                {
                    Logger.TraceSource.Error("Failed open Adaptiva Client key: " + ClientKeyPath);
                }
                else
                {
                    Logger.TraceSource.Information("Failed open Adaptiva Client key: " + ClientKeyPath);
                }

                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns true when the client key exists, the license value can be read, and a version
        /// query through the native API succeeds. The license flag itself is only logged, so a
        /// false flag still yields true. As a side effect, this loads the DLL.
        /// </summary>
        public bool IsActive()
        {
            if (!GetClientRegistryKey(out RegistryKey key, false))
            {
                return false;
            }

            using (key)
            {
                if (!key.GetValue(OnesiteValueName, out bool activated))
                {
                    Logger.TraceSource.Error($"GetValue license.onesitev failed.");
                    return false;
                }

                // Check if Adaptiva module is loaded properly and is the expected client
                if (!GetClientVersion(out _))
                {
                    Logger.TraceSource.Error("Adaptiva client exist but is wrong version or failed to load.");
                    return false;
                }

                Logger.TraceSource.Information($"Adaptiva client is present and active {activated}.");
                return true;
            }
        }

        public bool GetClientVersion(out ExecutionResult result)
        {
            result = null;
            if (!LoadAdaptivaClientApi())
            {
                return false;
            }

            return ApiExecute("evtetoGetClientVersion", null, out result);
        }

        public bool GetClientType(out ExecutionResult result)
        {
            result = null;
            if (!LoadAdaptivaClientApi())
            {
                return false;
            }

            return ApiExecute("evtetoGetClientType", null, out result);
        }

        public bool ActivateClient(bool activate, out ExecutionResult result)
        {
            result = null;

            if (!LoadAdaptivaClientApi())
            {
                return false;
            }

            // One method covers both directions: the bool picks the activate or deactivate
            // workflow, and neither takes parameters.
            var workflow = activate ? "evtetoActivateClient" : "evtetoDeactivateClient";
            return ApiExecute(workflow, null, out result);
        }

        public bool GetClientActivationStatus(out ExecutionResult result)
        {
            result = null;
            if (!LoadAdaptivaClientApi())
            {
                return false;
            }

            return ApiExecute("evtetoGetClientActivationStatus", null, out result);
        }

        public bool ChangeServerBinding(string serverBinding, out ExecutionResult result)
        {
            result = null;
            // An empty binding fails before the DLL is loaded, and unlike the other validations it
            // is not logged.
            if (string.IsNullOrEmpty(serverBinding) || !LoadAdaptivaClientApi())
            {
                return false;
            }

            // Parameters are flat alternating name/value pairs; this array is one pair.
            var args = new[]
            {
                "NewServerBinding", serverBinding
            };
            return ApiExecute("evtetoChangeServerBinding", args, out result);
        }

        public bool AdaptivaSetClientType(string clientType, out ExecutionResult result)
        {
            result = null;
            if (string.IsNullOrEmpty(clientType))
            {
                Logger.TraceSource.Error("Invalid argument clientType");
                return false;
            }

            if (!LoadAdaptivaClientApi())
            {
                return false;
            }

            var args = new[]
            {
                "ClientType", clientType
            };
            return ApiExecute("evtetoSetClientType", args, out result);
        }

        /// <summary>
        /// Alias that delegates to GetClientType.
        /// </summary>
        public bool AdaptivaGetClientType(out ExecutionResult result)
        {
            return GetClientType(out result);
        }

        /// <summary>
        /// Affects every later ApiExecute call in the process, because the property is static.
        /// </summary>
        public void SetApiTimeout(int timeout)
        {
            ApiTimeout = timeout;
            Logger.TraceSource.Information($"Adaptiva api timeout is set to {ApiTimeout}");
        }

        /// <summary>
        /// Starts a download of contentId into cacheFolder. fallbackToCdn adds CDN failover, and
        /// then fileName, sha256 and at least one URL are required. A null cdnUrls is rejected even
        /// without fallback, while an empty sequence is accepted then.
        /// </summary>
        public bool ContentDownload(string contentId, string fileName, string cacheFolder, string sha256,
            bool fallbackToCdn,
            IEnumerable<string> cdnUrls, out ExecutionResult result)
        {
            result = null;
            if (string.IsNullOrEmpty(contentId) || string.IsNullOrEmpty(cacheFolder) ||
                cdnUrls == null)
            {
                Logger.TraceSource.Error(
                    $"Invalid Args (contentId:{contentId}, cacheFolder: {cacheFolder}, {nameof(cdnUrls)}: {cdnUrls?.Count()})");
                return false;
            }

            if (fallbackToCdn && (string.IsNullOrEmpty(fileName) ||
                                  string.IsNullOrEmpty(sha256) || !cdnUrls.Any()))
            {
                Logger.TraceSource.Error(
                    $"Invalid Args ({nameof(fallbackToCdn)}:{fallbackToCdn}, " +
                    $"fileName: {fileName}, sha256: {sha256}, " +
                    $"{nameof(cdnUrls)}: {cdnUrls.Count()})");
                return false;
            }

            if (!LoadAdaptivaClientApi())
            {
                return false;
            }

            // Base request of two pairs. With fallback, four more pairs are added, for 12 strings
            // or 6 pairs in all.
            var parameters = new List<string>
                { "ContentID", contentId, "Folder", cacheFolder };
            if (fallbackToCdn)
            {
                parameters.AddRange(new[]
                {
                    "FailoverToCDN", "true", "FileName", fileName, "SHA256", sha256, "CDNUrls",
                    string.Join("<", cdnUrls)
                });
            }

            return ApiExecute("evtetoInitiateContentDownload", parameters, out result);
        }

        public bool GetContentDownloadStatus(string contentId, string sessionId, out ExecutionResult result)
        {
            result = null;
            if (string.IsNullOrEmpty(contentId))
            {
                Logger.TraceSource.Error($"contentId cannot be null");
                return false;
            }

            if (!LoadAdaptivaClientApi())
            {
                return false;
            }

            var parameters = new List<string> { "ContentID", contentId };
            // The SessionID pair is sent only when a session id is given; otherwise the native
            // call receives the ContentID pair alone.
            if (!string.IsNullOrEmpty(sessionId))
            {
                parameters.AddRange(new[] { "SessionID", sessionId });
            }

            return ApiExecute("evtetoGetContentDownloadStatus", parameters, out result);
        }

        public bool CancelContentDownload(string contentId, string sessionId, out ExecutionResult result)
        {
            result = null;
            if (string.IsNullOrEmpty(contentId))
            {
                Logger.TraceSource.Error($"contentId cannot be null");
                return false;
            }

            if (!LoadAdaptivaClientApi())
            {
                return false;
            }

            var parameters = new List<string> { "ContentID", contentId };
            if (!string.IsNullOrEmpty(sessionId))
            {
                parameters.AddRange(new[] { "SessionID", sessionId });
            }

            return ApiExecute("evtetoCancelContentDownload", parameters, out result);
        }

        /// <summary>
        /// Native release of a result handle, registered as the release callback on each handle
        /// that ApiExecute gets back.
        /// </summary>
        public bool FreeExecutionResult(IntPtr handle)
        {
            if (!LoadAdaptivaClientApi())
            {
                return false;
            }

            ApiFreeExecutionResultHandler(handle);

            return true;
        }

        /// Note: ServerMode, IsAsync and security settings are not expected to be used and are hard-coded
        public bool ApiExecute(string workflowNameOrId, IEnumerable<string> paramNameValues,
            out ExecutionResult result)
        {
            result = null;
            if (!LoadAdaptivaClientApi())
            {
                return false;
            }

            // The native count is the number of pairs, not the number of strings. For example, 4
            // strings give 2, while null or empty gives 0 and passes a null array.
            var paramCount = paramNameValues == null || paramNameValues.Count() == 0
                ? 0
                : paramNameValues.Count() / 2;

            using (SafeExecutionResultHandle handleResult = ApiExecuteHandler(
                       false,
                       false,
                       null,
                       Security.None,
                       ApiTimeout,
                       string.Empty,
                       string.Empty,
                       workflowNameOrId,
                       paramCount,
                       paramCount > 0 ? paramNameValues.ToArray() : null))
            {
                // Set before deserialization, so that when the using block disposes the handle,
                // the native result goes back through ApiFreeExecutionResult.
                handleResult.SetReleaseHandler(
                    (h) => FreeExecutionResult(h));

                // Deserialization has to happen inside the using block, while the native result
                // handle is still valid.
                return ExecutionResult.Deserialize(handleResult, out result);
            }
        }

        /// <summary>
        /// Must match the native export exactly: cdecl, ANSI strings, and bools marshalled as one
        /// byte, with arguments in this order.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private delegate SafeExecutionResultHandle AdaptivaApiExecuteHandler(
            [MarshalAs(UnmanagedType.I1)] bool server,
            [MarshalAs(UnmanagedType.I1)] bool isAsync,
            string targetMachine,
            Security securityType,
            int timeoutMillis,
            string userName,
            string password,
            string workflowNameOrId,
            int parameterCount,
            string[] parameterNamesAndValues
        );

        /// <summary>
        /// Native release function; takes the raw result pointer that the execute call returned.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private delegate void AdaptivaApiFreeExecutionResultHandler(IntPtr result);
    }
}
