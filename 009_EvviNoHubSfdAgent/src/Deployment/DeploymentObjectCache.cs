/*
 * Loads deployment and content manifests by ID and keeps the parsed objects in static
 * dictionaries, so every instance in the process shares them. Deployment manifests come from an
 * "AppManifests" record. A content manifest comes first from an encrypted file in the app-data
 * folder, and otherwise from a "ContentManifests" record; that XML is then encrypted to the file
 * and removed from the record. WriteDeploymentManifest reconciles the record between the system
 * store and a user store, skips XML that has not changed, then writes identity fields, hashes and
 * a per-app record, saving the outcome as last-error values.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using EvviNo.Hub.SfdAgent.Common;
using EvviNo.Hub.SfdAgent.Configuration;
using EvviNo.Hub.SfdAgent.Converters;
using EvviNo.Hub.SfdAgent.Diagnostics;
using EvviNo.Hub.SfdAgent.Extensions;
using EvviNo.Hub.SfdAgent.Interop.Windows;
using EvviNo.Hub.SfdAgent.Schemas;
using EvviNo.Hub.SfdAgent.Security;
using EvviNo.Hub.SfdAgent.Serialization;

namespace EvviNo.Hub.SfdAgent.Deployment
{
    public class DeploymentObjectCache : IDeploymentObjectCache
    {
        // Deploymentmanifest/contentmanifest content does not change for certain manifest ID.
        // Use manifest cache to improve performance.
        private static readonly ConcurrentDictionary<Guid, DeploymentManifest> DeploymentManifests = new ConcurrentDictionary<Guid, DeploymentManifest>();
        /// <summary>
        /// Entries are never refreshed on their own; they leave only through
        /// InvalidateDeploymentManifestCache or ClearCache.
        /// </summary>
        private static readonly ConcurrentDictionary<Guid, ContentManifest> ContentManifests = new ConcurrentDictionary<Guid, ContentManifest>();

        private readonly IStateStore stateStore;
        private readonly IAppDataFolder appDataFolder;
        private readonly IContentManifestUtils contentManifestUtils;

        public DeploymentObjectCache(IStateStore stateStore, IAppDataFolder appDataFolder, IContentManifestUtils contentManifestUtils)
        {
            this.stateStore = stateStore;
            this.appDataFolder = appDataFolder;
            this.contentManifestUtils = contentManifestUtils;
        }

        /// <summary>
        /// Drops only the deployment manifest entry; a cached content manifest for the same ID
        /// stays.
        /// </summary>
        public static void InvalidateDeploymentManifestCache(Guid manifestId)
        {
            DeploymentManifests.TryRemove(manifestId, out _);
        }

        public bool GetDeploymentManifest(Guid manifestId, out DeploymentManifest deploymentManifest)
        {
            // Check cache first
            if (DeploymentManifests.TryGetValue(manifestId, out deploymentManifest))
            {
                // A hit never touches the state store, so a changed record is seen only after
                // invalidation.
                return true;
            }

            // Cache miss, read from state store
            if (!stateStore.OpenRecord("AppManifests", manifestId.AsString(), false, out IStateRecord record))
            {
                Logger.TraceSource.Error($"Unable to open {manifestId}");
                return false;
            }

            using (record)
            {
                if (!record.GetValue<string>("DeploymentManifestXML", out var xml))
                {
                    Logger.TraceSource.Error("Unable to read DeploymentManifestXML");
                    return false;
                }

                // The XML is passed by ref; if its namespace had to be rewritten, the rewritten
                // text comes back here.
                deploymentManifest = ResilientDeserialize<DeploymentManifest>(ref xml);

                // Stores the possibly rewritten XML, so later cache misses parse it on the first
                // try.
                record.SetValue("DeploymentManifestXML", xml);
                
                // If another thread added this ID first, TryAdd keeps that entry and this caller
                // still gets its own parsed object.
                DeploymentManifests.TryAdd(manifestId, deploymentManifest);
                
                return true;
            }
        }

        public bool GetContentManifest(Guid manifestId, out ContentManifest contentManifest)
        {
            // Check cache first
            if (ContentManifests.TryGetValue(manifestId, out contentManifest))
            {
                return true;
            }

            // Cache miss, read from file
            var contentManifestFolder = appDataFolder.GetPath(SfdConstants.Folder.ContentManifest);
            // The file is named by the manifest ID string inside the content manifest folder.
            var filePath = Path.Combine(contentManifestFolder, manifestId.AsString());

            try
            {
                // A false return (for example a missing or unreadable file) falls through to the
                // record path below without logging a warning here.
                if (contentManifestUtils.DecryptCMFile(filePath, out var xml))
                {
                    // A parse error throws into the catch below, which also falls back to the
                    // record.
                    contentManifest = Xml.Deserialize<ContentManifest>(xml);
                    ContentManifests.TryAdd(manifestId, contentManifest);

                    return true;
                }
            }
            catch (Exception ex)
            {
                Logger.TraceSource.Warning("Failed to read CM from disk: " + ex.Message + ", trying to read from registry..");
            }

            // If reading from file failed. try read from registry. This is back-compat code
            if (!stateStore.OpenRecord("ContentManifests", manifestId.AsString(), false, out IStateRecord record))
            {
                Logger.TraceSource.Error($"Unable to open {manifestId}");
                return false;
            }

            using (record)
            {
                if (!record.GetValue<string>("ContentManifestXML", out var xml))
                {
                    Logger.TraceSource.Error("Unable to read ContentManifestXML");
                    return false;
                }

                // Uses the resilient parse, unlike the file path, because record XML may still
                // carry the older schema namespace.
                contentManifest = ResilientDeserialize<ContentManifest>(ref xml);

                try
                {
                    // An exception here skips the deletion below, so the record keeps its copy for
                    // the next cache miss.
                    appDataFolder.EnsureFolder(contentManifestFolder, true);

                    this.contentManifestUtils.EncryptCMData(xml, filePath);

                    // Runs after the file write, so the XML is removed from the record only once
                    // EncryptCMData has been called.
                    record.DeleteValue("ContentManifestXML");

                    Logger.TraceSource.Information("Succeeded in writing ContentManifestXML to file store.");
                }
                catch (Exception ex)
                {
                    Logger.TraceSource.Error("Failed to save ContentManifestXML: " + ex.Message);
                }

                // The manifest is cached and returned even when moving it to the file failed.
                ContentManifests.TryAdd(manifestId, contentManifest);

                return true;
            }
        }

        public bool GetContentManifestId(Guid deploymentManifestId, out Guid cmId)
        {
            // Stays empty when the deployment manifest cannot be loaded.
            cmId = Guid.Empty;

            if (!GetDeploymentManifest(deploymentManifestId, out DeploymentManifest dm))
            {
                Logger.TraceSource.Error($"GetDeploymentManifest({deploymentManifestId}) failed");
                return false;
            }

            return dm.GetContentManifestId(out cmId);
        }

        public void ClearCache()
        {
            DeploymentManifests.Clear();
            ContentManifests.Clear();
        }

        public bool WriteDeploymentManifest(string targetedUserSid, bool isDeviceContext, IStateRecord record, string deploymentManifestXml)
        {
            var upgradeCode = Guid.Empty;

            try
            {
                if (string.IsNullOrEmpty(targetedUserSid))
                {
                    // An empty user SID means the system account.
                    targetedUserSid = Sids.GetSystemSid();
                }

                if (record == null)
                {
                    Logger.TraceSource.Error("record can not be null.");
                    return false;
                }

                // The record's name is parsed as the manifest ID.
                var manifestId = record.Name.FromString();

                Logger.TraceSource.Information($"WriteDeploymentManifest('{targetedUserSid}', '{(isDeviceContext ? "device" : "user")}') {manifestId} - Enter");

                string source, target;
                // Device context reads from the system store and targets the user store; user
                // context does the reverse. When the user is the system account, both sides are
                // the system store and target stays null.
                if (isDeviceContext)
                {
                    source = Sids.GetSystemSid();
                    target = targetedUserSid == source ? null : targetedUserSid;
                }
                else
                {
                    source = targetedUserSid;
                    target = source == Sids.GetSystemSid() ? null : Sids.GetSystemSid();
                }

                // With a null target there is no second store to reconcile.
                if (!string.IsNullOrEmpty(target))
                {
                    if (stateStore.OpenOrCreateStore(target, out var targetStateStore))
                    {
                        using (targetStateStore)
                        {
                            // If the source state store does not have the manifest installed, the record is moved there from the target state store.
                            // Otherwise the target record is removed.
                            if (!stateStore.OpenRecord(source, manifestId.AsString(), true, out IStateRecord existingIso) || !existingIso.HasValue("InstallCount"))
                            {
                                stateStore.MoveRecord(targetStateStore, source, manifestId.AsString());
                            }
                            else
                            {
                                targetStateStore.DeleteRecord(manifestId.AsString());
                            }

                            // existingIso may be null when the open failed, hence the
                            // null-conditional dispose after either branch.
                            existingIso?.Dispose();
                        }
                    }
                }

                // A first write, with no stored XML, skips the comparison and goes straight to the
                // full write.
                if (record.GetValue("DeploymentManifestXML", out string prevXml))
                {
                    // The comparison ignores case, so XML that differs only in letter casing
                    // counts as unchanged and is not rewritten.
                    if (!string.Equals(prevXml, deploymentManifestXml, StringComparison.OrdinalIgnoreCase))
                    {
                        // The app has been updated. Reset the failure count
                        Logger.TraceSource.Information($"DeploymentManifestXML for {manifestId} changed, reset FailedUninstallAttempts.");

                        if (!stateStore.OpenRecord(source, manifestId.AsString(), false, true, out IStateRecord deploymentRecord))
                        {
                            // Exceptions thrown in this method are caught at the bottom, logged,
                            // saved as last error with E_FAIL, and end in a false return.
                            throw new System.IO.IOException($"OpenOrCreateDeploymentRecord('{source}') failed.");
                        }

                        using (deploymentRecord)
                        {
                            if (!deploymentRecord.SetValue("FailedUninstallAttempts", 0))
                            {
                                throw new System.IO.IOException($"Failed resetting FailedUninstallAttempts");
                            }
                        }
                    }
                    else
                    {
                        // The manifest content is identical to stored content. don't need to write record to registry.
                        Logger.TraceSource.Information($"DeploymentManifestXML for {manifestId} not changed, skip writing registry.");
                        // Returns before SetLastError, so the stored last-error values stay as
                        // they were.
                        return true;
                    }
                }

                // Parses without the namespace fallback used for stored XML.
                var dm = Xml.Deserialize<DeploymentManifest>(deploymentManifestXml);

                if (dm == null)
                {
                    throw new ArgumentNullException($"Failed deserialize deployment manifest {deploymentManifestXml}");
                }

                // Fields are written one after another; a failure throws and leaves the fields
                // already written in place.
                if (!record.SetValue("Architecture", dm.Identity.Architecture.ToString()))
                {
                    throw new System.IO.IOException($"Failed to write Architecture for {manifestId}");
                }

                if (!record.SetValue("DeploymentManifestXML", deploymentManifestXml))
                {
                    throw new System.IO.IOException("Failed writing manifest xml");
                }

                if (!record.SetValue("Name", dm.Identity.Name))
                {
                    throw new System.IO.IOException($"Failed to write Name for {manifestId}");
                }

                if (!record.SetValue("Publisher", dm.Identity.Publisher ?? string.Empty))
                {
                    throw new System.IO.IOException($"Failed to write Publisher for {manifestId}");
                }

                if (!dm.GetUpgradeCode(out upgradeCode))
                {
                    Logger.TraceSource.Warning($"{manifestId} GetUpgradeCode -- no upgrade code specified.");
                }

                // The "B" format wraps the GUID in braces, and ToUpper makes its hex digits
                // uppercase.
                if (!record.SetValue("UpgradeCode", upgradeCode.ToString("B").ToUpper()))
                {
                    throw new System.IO.IOException($"Failed to write Publisher for {manifestId}");
                }

                if (!record.SetValue("Version", dm.Identity.Version))
                {
                    throw new System.IO.IOException($"Failed to write Version for {manifestId}");
                }

                // Both hashes come from the manifest ID and version and differ only in the boolean
                // flag; both must succeed.
                if (!Crypto.GetVersionSHA1Hash(manifestId, dm.Identity.Version, true, out byte[] hash_v) ||
                    !Crypto.GetVersionSHA1Hash(manifestId, dm.Identity.Version, false, out byte[] hash_a))
                {
                    throw new System.IO.IOException($"{manifestId} GetVersionHash ({dm.Identity.Version}) failed.");
                }

                if (!record.SetValue("DeploymentVersionUuid", dm.Identity.DeploymentVersionUuid ?? string.Empty))
                {
                    throw new System.IO.IOException($"Failed to write DeploymentVersionUuid for {manifestId}");
                }

                // The main record gets hash_a followed by hash_v as raw bytes, while the app
                // record below stores only hash_v as hex text.
                var hashValue = hash_a.Concat(hash_v).ToArray();

                if (!record.SetValue("VersionHash", hashValue))
                {
                    throw new System.IO.IOException($"Failed to write VersionHash for {manifestId}");
                }

                // Opens the per-app record in the source store, which holds the summary values
                // below.
                if (!stateStore.OpenRecord(source, manifestId.AsString(), false, true, out IStateRecord appRecord))
                {
                    throw new System.IO.IOException($"OpenOrCreateDeploymentRecord('{source}') failed.");
                }

                using (appRecord)
                {
                    if (!appRecord.SetValue("Name", dm.Identity.Name))
                    {
                        throw new System.IO.IOException($"Failed to write app record Name for {manifestId}");
                    }

                    if (!appRecord.SetValue("Version", dm.Identity.Version))
                    {
                        throw new System.IO.IOException($"Failed to write app record Version for {manifestId}");
                    }

                    if (!appRecord.SetValue("VersionHash", ByteConverter.ToHexString(hash_v)))
                    {
                        throw new System.IO.IOException($"Failed to write app record VersionHash for {manifestId}");
                    }

                    // Written only when the install method carries a DeploymentOptionsHash
                    // property; otherwise the value is left untouched.
                    if (dm.GetMethodProperty(DeploymentManifestMethodID.install, "DeploymentOptionsHash", out string _, out string deploymentOptionsHash)
                            && !appRecord.SetValue("DeploymentOptionsHash", deploymentOptionsHash))
                    {
                        throw new System.IO.IOException($"Failed to write app record DeploymentOptionsHash for {manifestId}");
                    }

                    // The detection slot is derived from the manifest ID.
                    var detectionSlot = manifestId.ToPredictableHashCode();

                    if (!appRecord.SetValue("DetectionSlot", detectionSlot))
                    {
                        throw new System.IO.IOException($"Failed to write app record DetectionSlot for {manifestId}");
                    }

                    if (!appRecord.SetValue("DeploymentVersionUuid", dm.Identity.DeploymentVersionUuid ?? string.Empty))
                    {
                        throw new System.IO.IOException($"Failed to write app record DeploymentVersionUuid for {manifestId}");
                    }
                }

                // Called with its defaults, this clears the last error to an empty description and
                // S_OK.
                if (!SetLastError(record))
                {
                    Logger.TraceSource.Error($"Failed to write Last Error for {manifestId}");
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                Logger.TraceSource.Error(ex);

                if (record != null)
                {
                    if (!SetLastError(record, ex.Message, HRESULT.E_FAIL))
                    {
                        Logger.TraceSource.Error("Failed to write Last Error for " + record.Name);
                    }
                }
                else
                {
                    Logger.TraceSource.Error("record is null, unable to write Last Error.");
                }

                return false;
            }
        }

        public bool IsPatch(Guid deploymentManifestId)
        {
            // False both when the manifest cannot be loaded and when it is not a patch.
            return GetDeploymentManifest(deploymentManifestId, out DeploymentManifest dm) && dm.IsPatch();
        }


        /// <summary>
        /// Deserialize using a resilient mechanism.
        /// </summary>
        /// <typeparam name="T">Class name.</typeparam>
        /// <param name="xml">xml.</param>
        /// <returns>Class instance.</returns>
        private static T ResilientDeserialize<T>(ref string xml)
        {
            try
            {
                return Xml.Deserialize<T>(xml);
            }
            catch (Exception ex)
            {
                Logger.TraceSource.Error($"Failed to deserialize xml, {ex}");

                // Rethrows when the old namespace is absent. When it is present, any parse failure
                // gets one retry after the rewrite.
                if (xml.IndexOf("www.evteto.com/schemas", StringComparison.OrdinalIgnoreCase) < 0)
                {
                    throw;
                }

                // Xml schema namespace was migrated to "www.evvino.com/schemas". should replace the xml namespace before deserialize.
                var replaceRegex = new Regex(@"www\.evteto\.com/schemas", RegexOptions.IgnoreCase, TimeSpan.FromSeconds(1.0));
                // Overwrites the caller's string through ref, so callers can store the rewritten
                // XML.
                xml = replaceRegex.Replace(xml, "www.evvino.com/schemas");

                Logger.TraceSource.Information("Replaced namespace in xml.");

                // Retry again after replace namespace.  Throw if fails
                return Xml.Deserialize<T>(xml);
            }
        }

        /// <summary>
        /// The default arguments mean "no error"; pass a message and HRESULT to record a failure.
        /// </summary>
        private bool SetLastError(IStateRecord record, string lastErrorDesc = "", HRESULT lastErrorHRESULT = HRESULT.S_OK)
        {
            if (!record.SetValue("LastErrorDesc", lastErrorDesc))
            {
                return false;
            }

            // Not reached if the description write failed, so a false return can leave the two
            // values out of step.
            if (!record.SetValue("LastErrorHRESULT", lastErrorHRESULT))
            {
                return false;
            }

            return true;
        }
    }
}
