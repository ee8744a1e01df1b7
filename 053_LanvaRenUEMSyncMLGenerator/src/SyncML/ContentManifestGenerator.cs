/*
 * Builds the content manifest for a Windows app. It holds one content entry per downloadable file,
 * with the file's size, local name, SHA-256 hash, blob ids and an ordered list of download
 * sources, plus a group entry keyed by the file's hash and tagged with a content type.
 * CreateManifestProperties gathers the files: the main binary, an uninstall script, a detection
 * script, and patches and transforms for non-dependency apps. It hands each file to
 * GenerateContentSources and GenerateGroupSettingsForContent. Which sources are chosen depends on
 * the feature flags given at construction and on the extended properties. The manifest identity
 * comes from applicationEntity.ContentManifestGuid, so that field must be set first.
 */
using LanvaRen.UEM.SyncML.Generator.Enum;
using LanvaRen.UEM.SyncML.Generator.Implementations;
using LanvaRen.UEM.SyncML.Generator.Model;
using LanvaRen.UEM.SyncML.Generator.Util;
using LanvaRen.UEM.SyncML.Generator.Xsd;

using System;
using System.Collections.Generic;
using System.Linq;

namespace LanvaRen.UEM.SyncML.Generator.SyncML
{
    public class ContentManifestGenerator
    {
        /// <summary>
        /// Source type labels written into each content source. The order in which
        /// GenerateContentSources adds them sets the order of sources in the manifest.
        /// </summary>
        const string CONTENT_TYPE_P2P = "P2P";
        const string CONTENT_TYPE_BC = "P2P_BC";
        const string CONTENT_TYPE_CDN = "CDN";
        const string CONTENT_TYPE_AW = "AW";
        const string CONTENT_TYPE_CACHED_AW = "CACHED_AW";
        const string CONTENT_TYPE_CACHED_CDN = "CACHED_CDN";
        const string DECOMPRESS_ZIP = "DecompressZip";
        const string RELAY_SERVER = "RS";
        /// <summary>
        /// Key of the single setting in each group entry; its value is the ContentType name passed
        /// in.
        /// </summary>
        const string Type = "Type";

        readonly FeatureFlags featureFlags;
        public ContentManifestGenerator(FeatureFlags featureFlags)
        {
            this.featureFlags = featureFlags;
        }

        public ContentManifest CreateManifestProperties(WindowsApplication applicationEntity, PayloadExtendedProperties extendedProperties, bool isDependencyApp)
        {
            WindowsAppFile appFileEntity = null;
            if (!isDependencyApp)
            {
                // Non-dependency apps pick the file for the requested architecture, and any value
                // other than "x64", including null, selects the x86 file. Dependency apps skip
                // this step and reach the binary file below.
                appFileEntity = extendedProperties.AppArchitecture == "x64" ? applicationEntity.X64ArchitectureApplicationFile : applicationEntity.X86ArchitectureApplicationFile;
            }

            // Falls back to BinaryFile when no architecture file was picked or when the picked
            // file has no blob id.
            if (EntityKey.IsNullOrEmpty(appFileEntity?.BlobId))
            {
                appFileEntity = applicationEntity.BinaryFile;
            }

            var contentModel = new ContentManifest();
            var contentList = new List<ContentManifestContentsContent>();
            var groupSettings = new List<ContentManifestGroup>();
            // Without a main file blob, the manifest can still list scripts, patches and
            // transforms; only the main binary is left out.
            if (!EntityKey.IsNullOrEmpty(appFileEntity?.BlobId))
            {
                contentList.Add(GenerateContentSources(applicationEntity, extendedProperties, appFileEntity, true, isDependencyApp, ContentType.Application));
                // A file with no hash gets no group entry, so the groups array can be shorter than
                // the contents array.
                var groupSetting = GenerateGroupSettingsForContent(appFileEntity?.BlobFileHash, ContentType.Application);
                if (groupSetting != null)
                {
                    groupSettings.Add(groupSetting);
                }
            }

            var uninstallProcessEntity = applicationEntity.ApplicationUninstallProcess;
            // The uninstall script is listed only for a custom script with a positive blob id and
            // a script type id of 2; other script types add no content.
            if (uninstallProcessEntity.UseCustomScript && uninstallProcessEntity.UninstallScriptBlobId > 0 && uninstallProcessEntity.UninstallProcessCustomScriptTypeId == 2)
            {
                contentList.Add(GenerateContentSources(applicationEntity, extendedProperties, uninstallProcessEntity.CustomScriptFileEntity, false, false, ContentType.UninstallScript));
                var groupSetting = GenerateGroupSettingsForContent(uninstallProcessEntity.CustomScriptFileEntity.BlobFileHash, ContentType.UninstallScript);
                if (groupSetting != null)
                {
                    groupSettings.Add(groupSetting);
                }
            }

            var deploymentOptionsEntity = applicationEntity.DeploymentOptions;
            // The detection script is listed only when additional criteria are on, the identify-by
            // value is 2 and the script file id is positive.
            if (deploymentOptionsEntity.UseAdditionalCriteria && deploymentOptionsEntity.IdentifyApplicationBy == 2
                && deploymentOptionsEntity.CustomScriptFileId != default && deploymentOptionsEntity.CustomScriptFileId > 0)
            {
                contentList.Add(GenerateContentSources(applicationEntity, extendedProperties, deploymentOptionsEntity.CustomScriptFileEntity, false, false, ContentType.DetectionScript));
                var groupSetting = GenerateGroupSettingsForContent(deploymentOptionsEntity.CustomScriptFileEntity.BlobFileHash, ContentType.DetectionScript);
                if (groupSetting != null)
                    groupSettings.Add(groupSetting);
            }

            // Patches and transforms are skipped for dependency apps. A null patch list also skips
            // transforms, while a null transform list alone is handled by ?. below.
            if (!isDependencyApp && applicationEntity.ApplicationPatches != null)
            {
                applicationEntity.ApplicationPatches.ForEach(patch =>
                {
                    contentList.Add(GenerateContentSources(applicationEntity, extendedProperties, patch, false, false, ContentType.ApplicationPatch));
                    // Patch groups are tagged Application. The ApplicationPatch type passed above
                    // only affects source selection in GenerateContentSources, where it leaves out
                    // relay mirrors.
                    var groupSetting = GenerateGroupSettingsForContent(patch.BlobFileHash, ContentType.Application);
                    if (groupSetting != null)
                        groupSettings.Add(groupSetting);
                });

                applicationEntity.ApplicationTransforms?.ForEach(transform =>
                {
                    // Each transform is a tuple, and its third item holds the file that is
                    // downloaded.
                    contentList.Add(GenerateContentSources(applicationEntity, extendedProperties, transform.Item3, false, false, ContentType.ApplicationTransform));
                    var groupSetting = GenerateGroupSettingsForContent(transform.Item3.BlobFileHash, ContentType.Application);
                    if (groupSetting != null)
                        groupSettings.Add(groupSetting);
                });
            }

            contentModel.Contents = new ContentManifestContents { Content = contentList.ToArray() };
            // SurroundWithBraces adds braces only when they are missing, so a braced or a bare
            // ContentManifestGuid both give {GUID}.
            contentModel.Identity = new ContentManifestIdentity { Id = applicationEntity.ContentManifestGuid.SurroundWithBraces() };
            contentModel.GroupSettings = groupSettings.ToArray();

            return contentModel;
        }

        /// <summary>
        /// Combines three flags into a bit mask: 1 for assume management on a device that is not
        /// employee-owned, 2 for desired state management, 4 for hidden notifications. Example: a
        /// corporate device with assume management and hidden notifications gives 1 | 4 = 5.
        /// </summary>
        public int GetInstallMode(PayloadExtendedProperties extendedProperties)
        {
            int installMode = 0;
            if (!extendedProperties.IsEmployeeOwned && extendedProperties.IsAssumeManagementEnabled)
            {
                installMode |= 1;
            }

            if (extendedProperties.RequireDesiredStateManagement)
            {
                installMode |= 2;
            }

            if (extendedProperties.HideNotifications)
            {
                installMode |= 4;
            }

            return installMode;
        }

        /// <summary>
        /// This function append the cacheservername to sfd url
        /// </summary>
        private string AppendCacheServerDomaintoSfdUrl(string actualSfdUrl, string cacheServerDomain)
        {
            // A null, empty or whitespace domain leaves the URL unchanged, and so does a URL that
            // starts with neither http nor https.
            if (!string.IsNullOrWhiteSpace(cacheServerDomain))
            {
                cacheServerDomain = cacheServerDomain + "/";
                if (actualSfdUrl.StartsWith("https", StringComparison.InvariantCultureIgnoreCase))
                {
                    var url = actualSfdUrl.Insert(8, cacheServerDomain);
                    return url;
                }
                else if (actualSfdUrl.StartsWith("http", StringComparison.InvariantCultureIgnoreCase))
                {
                    var url = actualSfdUrl.Insert(7, cacheServerDomain);
                    return url;
                }
            }
            return actualSfdUrl;
        }

        ContentManifestContentsContent GenerateContentSources(WindowsApplication applicationEntity, PayloadExtendedProperties extendedProperties, WindowsAppFile appFileEntity, bool isMainApplication = false, bool isDependency = false, ContentType contentType = ContentType.Unknown)
        {
            // A file without a blob id yields null instead of a content entry.
            if (EntityKey.IsNullOrEmpty(appFileEntity.BlobId))
            {
                return null;
            }

            string BlobGuid = appFileEntity.BlobGuid.ToString();
            var sources = new List<ContentManifestContentsContentSource>();
            // When the binary-via-link flag is on, BlobLink is non-empty and DownloadAppFromUrl is
            // explicitly false, the link is the only source, with no relay, cache, CDN or P2P
            // entries. A null DownloadAppFromUrl takes the normal path.
            if (featureFlags.IsAppBinaryViaLinkEnabled && !string.IsNullOrEmpty(appFileEntity.BlobLink) && appFileEntity.DownloadAppFromUrl.HasValue && !appFileEntity.DownloadAppFromUrl.Value)
            {
                sources.Add(new ContentManifestContentsContentSource(CONTENT_TYPE_AW, appFileEntity.BlobLink));
                
            }
            else
            {
                string actualSfdURL = appFileEntity.CdnUrl;
                string acualAwURL = appFileEntity.AwUrl;

                // Relay mirrors are offered only for the main application content type, and they
                // come first in the source list.
                if (contentType == ContentType.Application)
                {
                    foreach (var relayMirror in extendedProperties.ApplicationRelayMirrors)
                    {
                        sources.Add(new ContentManifestContentsContentSource(RELAY_SERVER, relayMirror));
                    }
                }
                // Connected provisioning puts cached copies ahead of the direct URLs: a cached CDN
                // URL when a CDN URL exists, and a cached AW URL in every case.
                if (Convert.ToBoolean(extendedProperties.IsConnectedProvisioningEnabled))
                {
                    var cacheServerDomain = extendedProperties.ConnectedProvisioningCacheServerDomain;
                    if (!string.IsNullOrWhiteSpace(actualSfdURL))
                    {
                        var cachedSFDUrl = AppendCacheServerDomaintoSfdUrl(actualSfdURL, cacheServerDomain);
                        sources.Add(new ContentManifestContentsContentSource(CONTENT_TYPE_CACHED_CDN, cachedSFDUrl));
                    }
                    var cachedAWUrl = AppendCacheServerDomaintoSfdUrl(acualAwURL, cacheServerDomain);
                    sources.Add(new ContentManifestContentsContentSource(CONTENT_TYPE_CACHED_AW, cachedAWUrl));
                }
                //If CDN extern is present, we need to pass the cdn url
                if (!string.IsNullOrWhiteSpace(actualSfdURL))
                {
                    // When a CDN URL is present and branch cache is on, the AW URL with
                    // &p2predirect=true appended is added before the CDN entry.
                    if (extendedProperties.IsSfdP2PBranchCacheEnabled)
                    {
                        var branchCacheAWUrl = $"{acualAwURL}&p2predirect=true";
                        sources.Add(new ContentManifestContentsContentSource(CONTENT_TYPE_BC, branchCacheAWUrl));
                    }
                    sources.Add(new ContentManifestContentsContentSource(CONTENT_TYPE_CDN, actualSfdURL));
                }
                else
                {
                    // Without a CDN URL, the AW URL is the direct source, and it is added even
                    // when empty.
                    sources.Add(new ContentManifestContentsContentSource(CONTENT_TYPE_AW, acualAwURL));
                }
                // Plain P2P, identified by the blob GUID, comes last and only when branch cache is
                // off, so the two peer modes never appear together. Example order with one relay
                // mirror, connected provisioning, a CDN URL, branch cache off and P2P on: RS,
                // CACHED_CDN, CACHED_AW, CDN, P2P.
                if (extendedProperties.IsSfdP2PEnabled && !extendedProperties.IsSfdP2PBranchCacheEnabled)
                {
                    sources.Add(new ContentManifestContentsContentSource(CONTENT_TYPE_P2P, BlobGuid));
                }
            }


            var content = new ContentManifestContentsContent
            {
                Source = sources.ToArray(),
                FileSize = appFileEntity.FileSize.ToString(),
                LocalName = appFileEntity.FileName,
                SHA256 = appFileEntity.BlobFileHash,
                BlobId = appFileEntity.BlobId,
                BlobUuid = appFileEntity.BlobGuid
            };
            // Only the main application file of a zip app gets the DecompressZip transform. For
            // non-dependency apps, the reported size is then replaced by the binary file's size,
            // which can differ from the size of a picked architecture file.
            if (applicationEntity.ApplicationFileType == FileType.WindowsPcZip & isMainApplication)
            {
                content.Transform = DECOMPRESS_ZIP;
                if (!isDependency)
                    content.FileSize = applicationEntity.BinaryFile.FileSize.ToString();
            }
            return content;
        }

        ContentManifestGroup GenerateGroupSettingsForContent(string sha, ContentType contentType)
        {
            // A null or empty hash gives no group entry, and callers skip the null.
            if (string.IsNullOrEmpty(sha))
            {
                return null;
            }
            var groupSett = new ContentManifestGroupSetting()
            {
                Key = Type,
                Value = contentType.ToString()
            };

            return new ContentManifestGroup
            {
                Id = sha,
                Setting = new ContentManifestGroupSetting[] { groupSett }
            };
        }
    }
}
