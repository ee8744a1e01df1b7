/*
 * Contract for driving an external download client through a native API: locating its install
 * directory, registry key and library path, loading the API, then activating, querying and
 * configuring the client, and starting, polling and cancelling content downloads. Most calls
 * report success as a bool and return an ExecutionResult through an out parameter.
 */
using Microsoft.Win32;
using System.Collections.Generic;

namespace EvviNo.Hub.SfdAgent.Downloader.Adaptiva
{
    public interface IAdaptivaClient
    {
        bool ActivateClient(bool activate, out ExecutionResult result);
        bool AdaptivaGetClientType(out ExecutionResult result);
        bool AdaptivaSetClientType(string clientType, out ExecutionResult result);
        bool ApiExecute(string workflowNameOrId, IEnumerable<string> paramNameValues, out ExecutionResult result);
        bool CancelContentDownload(string contentId, string sessionId, out ExecutionResult result);
        bool ChangeServerBinding(string serverBinding, out ExecutionResult result);
        bool ContentDownload(string contentId, string fileName, string cacheFolder, string sha256, bool fallbackToCdn,
            IEnumerable<string> cdnUrls, out ExecutionResult result);

        /// <summary>
        /// Takes a native handle as nint, unlike the other calls, which hand back a managed
        /// ExecutionResult.
        /// </summary>
        bool FreeExecutionResult(nint handle);
        bool GetAdaptivaApiFoundryDllPath(out string apiFoundryDllPath);
        bool GetClientActivationStatus(out ExecutionResult result);
        bool GetClientRegistryKey(out RegistryKey key, bool expectPresent = true);
        bool GetClientType(out ExecutionResult result);
        bool GetClientVersion(out ExecutionResult result);
        bool GetContentDownloadStatus(string contentId, string sessionId, out ExecutionResult result);
        bool IsActive();
        bool LoadAdaptivaClientApi();
        bool ReadAdaptivaInstallDirFromReg(out string installDir);
        void SetApiTimeout(int timeout);
    }
}
