/*
 * Records BranchCache download statistics into a state record, and reads whether the BranchCache
 * service is switched on in the local machine registry. SaveBranchCacheStatistics writes four
 * named values in a fixed order and stops at the first write that fails.
 * GetBranchCacheServiceEnableValue returns a flag of the kind that method takes as serviceEnabled.
 * The class keeps no state of its own, only constants.
 */
using Microsoft.Win32;
using System;
using System.Security.Cryptography;
using EvviNo.Hub.SfdAgent.Common;
using EvviNo.Hub.SfdAgent.Configuration;
using EvviNo.Hub.SfdAgent.Deployment;
using EvviNo.Hub.SfdAgent.Diagnostics;

namespace EvviNo.Hub.SfdAgent.Downloader.BITS
{
    public class BranchCache : IBranchCache
    {
        public const string P2PBranchcacheBytesFromCache = "P2PBranchCacheBytesFromCache";
        public const string P2PBranchcacheBytesFromServer = "P2PBranchCacheBytesFromServer";
        public const string P2PBranchcacheEnabled = "P2PBranchCacheEnabled";
        public const string P2PBranchcacheOriginSourceTypes = "P2PBranchCacheOriginSourceTypes";

        /// <summary>
        /// Registry path under HKEY_LOCAL_MACHINE for the BranchCache service settings, and the
        /// value name whose nonzero content means enabled.
        /// </summary>
        public const string BranchcacheServiceKey = @"Software\Microsoft\Windows NT\CurrentVersion\PeerDist\Service";
        public const string BranchcacheServiceEnableValue = "Enable";

        public const int BranchcacheDisabledMode = 0;
        public const int BranchcacheEnabledModeNoPeers = 1;
        public const int BranchcacheEnabledModeWithPeers = 2;

        /// <summary>
        /// Returns false on a null record or at the first failed write. Values written before that
        /// failure are not rolled back here, so a record can hold byte counts without a mode.
        /// </summary>
        public bool SaveBranchCacheStatistics(SfdAgent.Configuration.IStateRecord cmRecord,
            long bytesFromCache, long bytesFromServer, bool downloadedFromPeer,
            bool serviceEnabled, DownloadSourceTypes downloadSourceTypes)
        {
            if (cmRecord == null)
            {
                Logger.TraceSource.Error("cmRecord cannot be null.");
                return false;
            }

            if (!cmRecord.SetValue(P2PBranchcacheBytesFromCache, bytesFromCache))
            {
                Logger.TraceSource.Error("Write P2PBranchCacheBytesFromCache failed.");
                return false;
            }

            if (!cmRecord.SetValue(P2PBranchcacheBytesFromServer, bytesFromServer))
            {
                Logger.TraceSource.Error("Write P2PBranchCacheBytesFromServer failed");
                return false;
            }

            BranchCacheMode cacheMode = BranchCacheMode.Disabled;

            // The mode depends on both flags. With the service off it is Disabled, whatever
            // downloadedFromPeer is. With the service on it is EnabledNoPeers when nothing came
            // from a peer. For example, serviceEnabled true with downloadedFromPeer true reaches
            // the else-if branch and gives EnabledWithPeers.
            if (serviceEnabled && !downloadedFromPeer)
            {
                cacheMode = BranchCacheMode.EnabledNoPeers;
            }
            else if (serviceEnabled)
            {
                cacheMode = BranchCacheMode.EnabledWithPeers;
            }

            if (!cmRecord.SetValue<int>(P2PBranchcacheEnabled, (int)cacheMode))
            {
                Logger.TraceSource.Error("Write P2PBranchCacheEnabled failed.");
                return false;
            }

            if (!cmRecord.SetValue<int>(P2PBranchcacheOriginSourceTypes, (int)downloadSourceTypes))
            {
                Logger.TraceSource.Error("Write P2PBranchCacheOriginSourceTypes failed");
                return false;
            }

            Logger.TraceSource.Information("Successfully saved BranchCache statistics");
            return true;
        }
		
		public bool GetBranchCacheServiceEnableValue(out bool enabled)
		{
			// enabled stays false on every failure path, so callers see false both for a disabled
			// service and for an unreadable key; only the return value tells these apart.
			enabled = false;
            try
            {
                var branchcacheServiceKey = Registry.LocalMachine.OpenSubKey(BranchcacheServiceKey, writable: false);
                if (branchcacheServiceKey == null)
                {
                    Logger.TraceSource.Information("Error: Software\\Microsoft\\Windows NT\\CurrentVersion\\PeerDist\\Service key does not exist.");
                    return false;
                }

                // The key is opened outside the using so the null case can return first; the using
                // then disposes it on every later path, exceptions included.
                using (branchcacheServiceKey)
                {
                    if (!branchcacheServiceKey.GetValue(BranchcacheServiceEnableValue, out uint enableValue))
                    {
                        Logger.TraceSource.Information("Error: failed reading Enable value");
                        return false;
                    }

                    Logger.TraceSource.Information($"BranchCache service Enable value is set to {enableValue}");
                    enabled = enableValue != 0;
                    return true;
                }
            }
            catch (Exception e)
            {
                // Registry errors are logged and reported as false rather than thrown.
                Logger.TraceSource.Error(e);
                return false;
            }
        }
    }
}
