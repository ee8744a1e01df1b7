/*
 * Moves one app version's state-store records into parallel "Archive\<store>" stores and later
 * deletes those archived copies. ArchiveAppVersion moves the AppManifests record, reads the
 * content manifest ID back out of the archived app manifest, moves the ContentManifests record,
 * relocates the cached content manifest file from the DX folder to the closure cache, moves the
 * Policy record, and finally archives the product's record in each store named with the "S-"
 * prefix while asking the hub to delete the app there. DeleteArchiveAppVersion walks the same
 * items against the archive. A failing top-level step returns false at once without undoing
 * earlier steps, and a missing store or record counts as success.
 */
using System;
using System.IO;
using System.Linq;
using EvviNo.Hub.SfdAgent.Common;
using EvviNo.Hub.SfdAgent.Configuration;
using EvviNo.Hub.SfdAgent.Diagnostics;
using EvviNo.Hub.SfdAgent.Hub;
using EvviNo.Hub.SfdAgent.Schemas;
using EvviNo.Hub.SfdAgent.Serialization;

namespace EvviNo.Hub.SfdAgent.Deployment.AppArchive
{
    public class AppArchive : IAppArchive
    {
        private readonly IStateStore stateStore;
        private readonly IAppDataFolder appDataFolder;

        public AppArchive(IStateStore stateStore, IAppDataFolder appDataFolder)
        {
            // A null stateStore throws here rather than on first use.
            this.stateStore = stateStore ?? throw new ArgumentNullException(nameof(stateStore));
            this.appDataFolder = appDataFolder;
        }

        /// <summary>
        /// Order matters: the content manifest ID is read from the already archived app manifest,
        /// so the AppManifests move must come first. Exceptions from the file move or the hub call
        /// are not caught and escape to the caller.
        /// </summary>
        public bool ArchiveAppVersion(string productCode, HubUtility hubUtility)
        {
            // archive app manifest record
            if (!ArchiveRecord("AppManifests", productCode))
            {
                Logger.TraceSource.Error($"Failed to archive AppManifest {productCode}.");
                return false;
            }

            if (!GetArchivedContentManifestId(productCode, out var contentManifestId))
            {
                Logger.TraceSource.Warning("Failed to read archived ContentManifest ID - Using Product code.");

                // With this fallback the CM record and cache file are looked up under the product
                // code itself, e.g. product code P archives ContentManifests record P.
                contentManifestId = productCode;
            }

            // archive content manifest record
            if (!ArchiveRecord("ContentManifests", contentManifestId))
            {
                Logger.TraceSource.Error($"Failed to archive ContentManifest {contentManifestId}.");
                return false;
            }

            var cmCachePath = appDataFolder.GetPath(SfdConstants.Folder.DX);
            var closureCachePath = appDataFolder.GetPath(SfdConstants.Folder.ClosureCache);
            // The closure cache folder is ensured before the move so File.Move has a destination
            // directory.
            appDataFolder.EnsureFolder(closureCachePath, true);

            var cmCacheFile = Path.Combine(cmCachePath, contentManifestId);
            var closureCacheFile = Path.Combine(closureCachePath, contentManifestId);
            if (File.Exists(cmCacheFile))
            {
                // File.Move throws if the destination already exists, so an older archived copy is
                // deleted first and replaced.
                if (File.Exists(closureCacheFile))
                {
                    File.Delete(closureCacheFile);
                }

                File.Move(cmCacheFile, closureCacheFile);
                Logger.TraceSource.Information($"Moved CM file from {cmCacheFile} to {closureCacheFile}.");
            }
            else
            {
                Logger.TraceSource.Warning($"CM file {cmCacheFile} does not exist, skipping move.");
            }

            // archive policy record
            if (!ArchiveRecord("Policy", productCode))
            {
                Logger.TraceSource.Error($"Failed to archive Policy {productCode}.");
                return false;
            }

            if (!ArchiveStateRecord(productCode, hubUtility))
            {
                Logger.TraceSource.Error($"Failed to archive App State {productCode}.");
                return false;
            }

            return true;
        }

        /// <summary>
        /// The content manifest ID has to be read before the archived AppManifests record is
        /// deleted, since it is parsed from that record.
        /// </summary>
        public bool DeleteArchiveAppVersion(string productCode)
        {
            if (!GetArchivedContentManifestId(productCode, out var contentManifestId))
            {
                Logger.TraceSource.Error("Failed to read archived ContentManifest ID - Using Product code.");

                contentManifestId = productCode;
            }

            // delete archived app manifest record
            if (!DeleteArchiveStoreRecord("AppManifests", productCode))
            {
                Logger.TraceSource.Error($"Failed to delete Archive AppManifest {productCode}.");
                return false;
            }

            // delete archived content manifest record
            if (!DeleteArchiveStoreRecord("ContentManifests", contentManifestId))
            {
                Logger.TraceSource.Error($"Failed to delete Archive ContentManifest {contentManifestId}.");
                return false;
            }

            // This is the closure cache path that ArchiveAppVersion moved the CM file to.
            var archivedCmFile = Path.Combine(appDataFolder.GetPath(SfdConstants.Folder.ClosureCache), contentManifestId);
            if (File.Exists(archivedCmFile))
            {
                File.Delete(archivedCmFile);
                Logger.TraceSource.Information($"Deleted CM file {archivedCmFile}.");
            }
            else
            {
                Logger.TraceSource.Warning($"CM file {archivedCmFile} does not exist, skipping delete.");
            }

            // delete archived policy record
            if (!DeleteArchiveStoreRecord("Policy", productCode))
            {
                Logger.TraceSource.Error($"Failed to delete Archive Policy {productCode}.");
                return false;
            }

            // delete archived app state
            if (!DeleteArchiveStateRecord(productCode))
            {
                Logger.TraceSource.Error($"Failed to delete Archive App State {productCode}.");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Convenience overload for callers that don't need to know whether a record existed.
        /// </summary>
        private bool ArchiveRecord(IStateRecord sourceStoreRecord, string recordName)
        {
            return ArchiveRecord(sourceStoreRecord, recordName, out _);
        }

        /// <summary>
        /// An absent record is success with hasRecord false, which lets ArchiveStateRecord skip the
        /// hub delete. Otherwise the record moves to the store named "Archive\" plus the source
        /// store's Name, e.g. Policy to Archive\Policy.
        /// </summary>
        private bool ArchiveRecord(IStateRecord sourceStoreRecord, string recordName, out bool hasRecord)
        {
            if (!sourceStoreRecord.HasRecord(recordName))
            {
                Logger.TraceSource.Information($"No record to archive: {sourceStoreRecord.Name}\\{recordName}");
                hasRecord = false;
                return true;
            }

            hasRecord = true;

            // only move record if existing
            var archiveStoreName = "Archive\\" + sourceStoreRecord.Name;
            if (!stateStore.MoveRecord(sourceStoreRecord, archiveStoreName, recordName))
            {
                Logger.TraceSource.Error($"Failed to move {recordName} record to {archiveStoreName}.");
                return false;
            }

            return true;
        }

        /// <summary>
        /// A missing source store is treated as nothing to archive and returns true; an opened
        /// store is disposed by the using block.
        /// </summary>
        private bool ArchiveRecord(string sourceStoreName, string recordName)
        {
            if (!stateStore.HasStore(sourceStoreName))
            {
                Logger.TraceSource.Information($"Store {sourceStoreName} not found.");
                return true;
            }

            if (!stateStore.OpenStore(sourceStoreName, false, false, out var sourceStore))
            {
                Logger.TraceSource.Error($"Failed to open {sourceStoreName} store.");
                return false;
            }

            using (sourceStore)
            {
                if (!ArchiveRecord(sourceStore, recordName))
                {
                    Logger.TraceSource.Error($"Failed to archive {sourceStore.Name}\\{recordName}.");
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Opens the root record (empty store and record names) and visits its child stores, acting
        /// only on those named with the "S-" prefix. For each, the product's record moves to
        /// Archive\&lt;store name&gt;, and only if it actually existed is the hub told,
        /// synchronously, to delete the app for that store. A failure in one store is logged and
        /// the loop continues; the result is false if any store failed.
        /// </summary>
        private bool ArchiveStateRecord(string productCode, HubUtility hubUtility)
        {
            if (!stateStore.OpenRecord(string.Empty, string.Empty, false, false, out var appStatesRecord))
            {
                Logger.TraceSource.Error("Failed to open state store base record.");
                return false;
            }

            bool hasError = false;
            using (appStatesRecord)
            {
                foreach (var appStateStore in appStatesRecord)
                {
                    if (appStateStore.Name.StartsWith("S-"))
                    {
                        if (ArchiveRecord(appStateStore, productCode, out var hasRecord))
                        {
                            // Delete the app state
                            if (hasRecord)
                            {
                                // Blocks on the async call via GetAwaiter().GetResult(), so its
                                // exceptions surface unwrapped here and abort the loop.
                                hubUtility.DeleteAppAsync(productCode, appStateStore.Name).ConfigureAwait(false).GetAwaiter().GetResult();
                            }
                        }
                        else
                        {
                            Logger.TraceSource.Error($"Failed to archive record: {appStateStore.Name}\\{productCode}");
                            hasError = true;
                        }
                    }
                }
            }

            return !hasError;
        }

        /// <summary>
        /// Builds the archive store name the same way ArchiveRecord does, e.g. store
        /// ContentManifests and record C delete record C from Archive\ContentManifests.
        /// </summary>
        private bool DeleteArchiveStoreRecord(string storeName, string recordName)
        {
            var archiveStoreName = "Archive\\" + storeName;
            if (!stateStore.DeleteRecord(archiveStoreName, recordName))
            {
                Logger.TraceSource.Error($"Failed to delete {archiveStoreName} - {recordName}.");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Enumerates the child stores of Archive and, for each whose name starts with "S-",
        /// deletes the product's record from Archive\&lt;name&gt;, mirroring where
        /// ArchiveStateRecord put it. A failure doesn't stop the loop, but any failure makes the
        /// result false.
        /// </summary>
        private bool DeleteArchiveStateRecord(string productCode)
        {
            if (!stateStore.OpenStore("Archive", false, out var appArchiveStateRecord))
            {
                Logger.TraceSource.Error("Failed to open archive state store record.");
                return false;
            }

            bool hasError = false;
            using (appArchiveStateRecord)
            {
                // The Select is lazy, so enumeration runs while the store is still open inside the
                // using block.
                foreach (var appStateName in appArchiveStateRecord.Select(record => record.Name))
                {
                    if (appStateName.StartsWith("S-") && !DeleteArchiveStoreRecord(appStateName, productCode))
                    {
                        Logger.TraceSource.Error($"Failed to delete state record: {appStateName}\\{productCode}");
                        hasError = true;
                    }
                }
            }

            return !hasError;
        }

        /// <summary>
        /// manifestId is the product code of the app manifest. The record's DeploymentManifestXML
        /// is deserialized, and its content manifest Guid is formatted with AsString(false) to give
        /// the ID. If the open or the read fails, contentManifestId stays empty and false is
        /// returned, so callers fall back to the product code.
        /// </summary>
        private bool GetArchivedContentManifestId(string manifestId, out string contentManifestId)
        {
            contentManifestId = string.Empty;
            var archiveAppManifestStore = "Archive\\AppManifests";
            if (!stateStore.OpenRecord(archiveAppManifestStore, manifestId, true, out var appManifestRecord))
            {
                Logger.TraceSource.Error($"Unable to open archived: {manifestId}");
                return false;
            }

            var retValue = default(Guid);
            using (appManifestRecord)
            {
                if (!appManifestRecord.GetValue<string>("DeploymentManifestXML", out var deploymentManifest))
                {
                    Logger.TraceSource.Error("Unable to read archived DeploymentManifestXML");
                    return false;
                }

                var dm = Xml.Deserialize<DeploymentManifest>(deploymentManifest);
                dm.GetContentManifestId(out retValue);
                contentManifestId = retValue.AsString(false);
                return true;
            }
        }
    }
}
