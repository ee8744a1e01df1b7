/*
 * Converts Windows internal application metadata into an ApplicationDetails model.
 * ToApplicationDetails validates the metadata, maps the main app with one
 * ApplicationDetailsMapper, then maps each dependency with the same mapper and appends it to the
 * main app's Dependencies. MapApplication copies identity fields from the deployment manifest,
 * builds distribution contents from the content entries and their group settings, and builds a
 * deployment configuration. That configuration's extended properties combine data-contingency
 * queries, install, uninstall and detect methods, policy data and install mode. Method options are
 * looked up by exact key name and parsed into nullable values, so a missing or unparsable key
 * becomes null.
 */
namespace LanvaRen.UEM.SyncML.Generator.Model.Api.Mapper
{
    using LanvaRen.UEM.SyncML.Generator.Enum;
    using LanvaRen.UEM.SyncML.Generator.Model.Api.Windows;
    using LanvaRen.UEM.SyncML.Generator.Xsd;
    using DirectoryQuery = LanvaRen.UEM.SyncML.Generator.Xsd.DirectoryQuery;
    using FileQuery = LanvaRen.UEM.SyncML.Generator.Model.Api.Windows.FileQuery;
    using Microsoft.Extensions.Logging;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Extension methods: the entry point that maps metadata to ApplicationDetails, and two string
    /// parsers used by the mapper's key lookups.
    /// </summary>
    public static class ApplicationDetailsExtensions
    {
        /// <summary>
        /// Validates before building anything, so a bad input never yields a partly built result:
        /// null metadata throws ArgumentNullException, and a missing deployment or content manifest
        /// throws ArgumentException naming the metadata parameter.
        /// </summary>
        public static ApplicationDetails ToApplicationDetails(this WindowsInternalApplicationMetadata metadata)
        {
            if (metadata == null)
            {
                throw new ArgumentNullException(nameof(metadata));
            }

            if (metadata.DeploymentManifest == null)
            {
                throw new ArgumentException($"{nameof(WindowsInternalApplicationMetadata.DeploymentManifest)} cannot be null!", nameof(metadata));
            }

            if(metadata.ContentManifest == null)
            {
                throw new ArgumentException($"{nameof(WindowsInternalApplicationMetadata.ContentManifest)} cannot be null!", nameof(metadata));
            }

            var mapper = new ApplicationDetailsMapper();
            // The main app takes its identity, contents, groups and methods from the top-level
            // manifests.
            var applicationDetails = mapper.MapApplication(metadata, metadata.DeploymentManifest, metadata.ContentManifest.Contents.Content, metadata.ContentManifest.GroupSettings);

            // Each dependency is mapped with the parent's metadata as the first argument, so its
            // file type, install context, policy data and install mode come from the parent, while
            // identity, contents and methods come from the dependency's own manifests.
            foreach (WindowsInternalApplicationMetadata data in metadata.Dependencies)
            {
                applicationDetails.Dependencies.Add(mapper.MapApplication(metadata, data.DeploymentManifest, data.ContentManifest.Contents.Content, data.ContentManifest.GroupSettings));
            }

            return applicationDetails;
        }

        /// <summary>
        /// Returns the parsed value, or null for null, empty or non-numeric text and for numbers
        /// outside the int range; for example "42" gives 42, "4x" gives null and "3000000000" gives
        /// null.
        /// </summary>
        public static int? ToNullableInt(this string s)
        {
            int i;
            if (int.TryParse(s, out i))
            { 
                return i;
            }
            return null;
        }

        /// <summary>
        /// bool.TryParse accepts "true" or "false" in any letter case with surrounding whitespace,
        /// so "True" gives true, while "1", "yes", null or empty text give null.
        /// </summary>
        public static bool? ToNullableBool(this string s)
        {
            bool parsedBool;
            if (bool.TryParse(s, out parsedBool))
            {
                return parsedBool;
            }

            return null;
        }
    }

    /// <summary>
    /// Holds no state, so one instance can map the main app and every dependency in turn;
    /// MapApplication is its only public entry and drives all the private helpers below.
    /// </summary>
    public class ApplicationDetailsMapper
    {
        /// <summary>
        /// Builds the result in two steps: identity and distribution contents first, then the
        /// deployment configuration, which needs the finished app object so that an MSI
        /// upgrade-code query can set its PackageIdentifier.
        /// </summary>
        public ApplicationDetails MapApplication(
            WindowsInternalApplicationMetadata metadata,
            DeploymentManifest deploymentManifest,
            IEnumerable<ContentManifestContentsContent> contentManifests,  
            IEnumerable<ContentManifestGroup> contentManifestGroups)
        {
            var app = new ApplicationDetails
            {
                Name = deploymentManifest.Identity.Name,
                VersionIdentifier = deploymentManifest.Identity.Id,
                Version = deploymentManifest.Identity.Version,
                InternalVersion = deploymentManifest.Identity.Revision.ToString(),
                AppSourceType = ApplicationSourceType.Internal,
                DeploymentVersionUuid = deploymentManifest.Identity.DeploymentVersionUuid,
                DistributionContents = this.MapDistributionContents(
                    metadata.FileType, 
                    contentManifests,
                    contentManifestGroups),
            };

            app.DeploymentConfiguration = new DeploymentConfiguration()
            {
                Conditions = deploymentManifest.Requirements?.ToList(),
                ExtendedProperties = this.MapWindowsExtendedProperties(metadata.InstallContext, app, deploymentManifest, metadata.PolicyData, metadata.InstallMode)
            };
            return app;
        }

        /// <summary>
        /// Produces one DistributionContent per content entry, in input order. An entry's content
        /// type comes from the group whose Id equals the entry's SHA256 hash, compared without
        /// regard to case, and from that group's "Type" setting.
        /// </summary>
        private List<DistributionContent> MapDistributionContents(
            string fileType, 
            IEnumerable<ContentManifestContentsContent> contents,  
            IEnumerable<ContentManifestGroup> contentManifestGroups)
        {
            var distributionContents = new List<DistributionContent>();
            foreach (var con in contents)
            {
                // A null group list, no matching group, or a group without a Type setting all
                // leave type null.
                var groupSettings = contentManifestGroups?.FirstOrDefault(x => string.Equals(x.Id, con.SHA256, StringComparison.InvariantCultureIgnoreCase))?.Setting;
                var type = groupSettings?.FirstOrDefault(x => string.Equals(x.Key, "Type", StringComparison.InvariantCultureIgnoreCase))?.Value;
                ContentType contentType;
                // A missing or empty Type is parsed as "unknown". The parse ignores case and its
                // result is not checked, so a text that names no ContentType member leaves
                // contentType at the enum's default value.
                Enum.TryParse(string.IsNullOrEmpty(type) ? "unknown" : type, true, out contentType);

                var distContent = new DistributionContent
                {
                    Name = con.LocalName,
                    FileType = fileType,
                    Size = long.TryParse(con.FileSize, out long size) ? size : 0,
                    Digests = new List<Digest>
                    {
                        new Digest
                        {
                            // The single digest reuses the same SHA256 hash that keyed the group
                            // lookup above.
                            Value = con.SHA256,
                            Algorithm = "SHA256"
                        }
                    },
                    Sources = new List<ISource>(),
                    ContentType = contentType
                };

                // Source types are matched exactly and case-sensitively, and any type not listed
                // is skipped, so a content can end up with no sources. The value is stored as a
                // blob id for P2P and as a URL for every other type.
                foreach (var source in con.Source)
                {
                    switch (source.Type)
                    {
                        case "P2P":
                            {
                                distContent.Sources.Add(new P2PSource
                                {
                                    BlobId = source.Value
                                });
                            }

                            break;
                        // CDN and AW both become plain HTTP sources.
                        case "CDN":
                        case "AW":
                            {
                                distContent.Sources.Add(new HttpSource
                                {
                                    Url = source.Value
                                });
                            }

                            break;
                        case "CACHED_AW":
                            {
                                distContent.Sources.Add(new AwCachedSource
                                {
                                    Url = source.Value
                                });
                            }

                            break;
                        case "CACHED_CDN":
                            {
                                distContent.Sources.Add(new CdnCachedSource
                                {
                                    Url = source.Value
                                });
                            }

                            break;
                        case "P2P_BC":
                            {
                                distContent.Sources.Add(new P2PBranchCacheSource
                                {
                                    Url = source.Value
                                });
                            }

                            break;
                        case "RS":
                            {
                                distContent.Sources.Add(new RelayServerSource
                                {
                                    Url = source.Value
                                });
                            }

                            break;
                    }
                }

                distributionContents.Add(distContent);
            }

            return distributionContents;
        }

        /// <summary>
        /// Data contingencies are mapped before the deployment method because MSI queries write the
        /// app's PackageIdentifier as they are mapped.
        /// </summary>
        private WindowsExtendedProperties MapWindowsExtendedProperties(string installContext, ApplicationDetails app, DeploymentManifest appDeploymentManifest, AppPolicy policy, int? installMode)
        {
            var extendedProperties = new WindowsExtendedProperties();
            extendedProperties.DataContingencies = new DataContingencies
            {
                Properties = this.MapWindowsAppDataContingenciesProperties(app, appDeploymentManifest)
            };
            extendedProperties.DeploymentMethod = this.MapWindowsDeploymentMethods(installContext, appDeploymentManifest);
            extendedProperties.PolicyData = policy;
            // Set only after the deployment method exists; a null install mode becomes 0.
            extendedProperties.DeploymentMethod.InstallMode = installMode ?? default;
            return extendedProperties;
        }

        /// <summary>
        /// Licensing is left blank: the SKU is Unknown and the license content is null. BlobUuid is
        /// the content manifest identity's id. Each deploy entry fills its own slot, so a later
        /// entry with the same Id overwrites an earlier one, and unknown Ids are ignored.
        /// </summary>
        private DeploymentMethod MapWindowsDeploymentMethods(string installContext, DeploymentManifest appDeploymentManifest)
        {
            var deploymentMethods = new DeploymentMethod
            {
                Architecture = appDeploymentManifest.Identity.Architecture,
                SkuType = SkuType.Unknown,
                LicenseContent = null,
                InstallContext = installContext,
                BlobUuid = appDeploymentManifest.ContentManifestIdentity.Id
            };

            foreach (var deploy in appDeploymentManifest.Deploy)
            {
                switch (deploy.Id)
                {
                    case DeploymentManifestMethodID.install:
                        deploymentMethods.Install = this.MapInstallDeploymentMethod(deploy);
                        break;

                    case DeploymentManifestMethodID.uninstall:
                        deploymentMethods.UnInstall = this.MapUnInstallDeploymentMethod(deploy);
                        break;

                    case DeploymentManifestMethodID.detect:
                        // A detect entry of type EXEC becomes a command-based detect, while a
                        // CONDITION entry keeps its condition as is; any other type is dropped.
                        // Both comparisons are exact and case-sensitive, so "exec" would not
                        // match.
                        if (deploy.Type == "EXEC")
                        {
                            deploymentMethods.Detect = this.MapDetectDeploymentMethod(deploy);
                        }
                        else if (deploy.Type == "CONDITION")
                        {
                            deploymentMethods.DetectCondition = deploy.Condition;
                        }
                        break;
                    default:
                        break;
                }
            }

            return deploymentMethods;
        }

        /// <summary>
        /// Keeps only properties whose item is one of the four known query kinds, in manifest
        /// order; any other item kind is dropped without error.
        /// </summary>
        private List<Property> MapWindowsAppDataContingenciesProperties(ApplicationDetails app, DeploymentManifest appDeploymentManifest)
        {
            var props = new List<Property>();

            foreach (DeploymentManifestProperty prop in appDeploymentManifest.Properties)
            {
                switch (prop.Item)
                {
                    case MSIQuery msiQuery:
                        props.Add(this.MapDataContingenciesMsiQuery(app, prop, msiQuery));
                        break;
                    case GetDiskFreeSpaceEx getDisk:
                        props.Add(this.MapDataContingenciesGetDiskFreeSpaceEx(prop, getDisk));
                        break;
                    case DirectoryQuery directoryQuery:
                        props.Add(this.MapDataContingenciesDirectoryQuery(directoryQuery, prop));
                        break;
                    case RegistryQuery registryQuery:
                        props.Add(this.MapDataContingenciesRegistryQuery(prop, registryQuery));
                        break;
                    default:
                        break;
                }
            }

            return props;
        }

        private WindowsDataContingenciesGetDiskFreeSpaceEx MapDataContingenciesGetDiskFreeSpaceEx(DeploymentManifestProperty prop, GetDiskFreeSpaceEx getDisk)
        {
            return new WindowsDataContingenciesGetDiskFreeSpaceEx
            {
                Id = prop.Id,
                VolumePropertyId = getDisk.VolumePropertyId
            };
        }

        private WindowsDataContingenciesRegistryQuery MapDataContingenciesRegistryQuery(DeploymentManifestProperty prop, RegistryQuery registryQuery)
        {
            return new WindowsDataContingenciesRegistryQuery
            {
                Id = prop.Id,
                ValueName = registryQuery.ValueName,
                ValueType = registryQuery.ValueType,
                Win64 = registryQuery.Win64,
                Subkey = registryQuery.SubKey,
                Key = registryQuery.Key
            }; 
        }

        private WindowsDataContingenciesDirectoryQuery MapDataContingenciesDirectoryQuery(DirectoryQuery directoryQuery, DeploymentManifestProperty prop)
        {
            // The directory query's Item is read as the file query. Unparsable size limits fall
            // back to 0, and an unparsable CheckEquals falls back to null rather than false.
            var query = directoryQuery.Item;
            return new WindowsDataContingenciesDirectoryQuery
            {
                Id = prop.Id,
                Path = directoryQuery.Path,
                Win64 = directoryQuery.Win64,
                FileQuery = new FileQuery
                {
                    Name = query.Name,
                    MinDate = query.MinDate,
                    MaxDate = query.MaxDate,
                    MaxSize = int.TryParse(query.MaxSize, out int maxsize) ? maxsize : 0,
                    MinSize = int.TryParse(query.MinSize, out int minsize) ? minsize : 0,
                    MaxVersion = query.MaxVersion,
                    MinVersion = query.MinVersion,
                    CheckEquals = bool.TryParse(query.CheckEquals, out bool result) ? result : null
                }
            };
        }

        /// <summary>
        /// Besides copying fields, an entry whose Id is exactly "UPGRADECODE" sets the app's
        /// PackageIdentifier to its upgrade code; if several such entries exist, the last one
        /// mapped wins.
        /// </summary>
        private WindowsDataContingenciesMSIQuery MapDataContingenciesMsiQuery(ApplicationDetails app, DeploymentManifestProperty prop, MSIQuery msiQuery)
        {
            var contigenciesMsi = new WindowsDataContingenciesMSIQuery
            {
                Id = prop.Id,
                ProductCode = msiQuery.ProductCode,
                UpgradeCode = msiQuery.UpgradeCode,
                MaxVersion = msiQuery.MaxVersion,
                MinVersion = msiQuery.MinVersion,
                CheckEquals = bool.TryParse(msiQuery.CheckEquals, out bool result) ? result : null
            };

            if (contigenciesMsi.Id == "UPGRADECODE")
            {              
               app.PackageIdentifier = contigenciesMsi.UpgradeCode;
            }

            return contigenciesMsi;
        }

        /// <summary>
        /// Reads each option by key name from the method's key list. RetryInterval and
        /// MaxExecuteTimeout are stored in the properties ending in Mins, and the exit-code lists
        /// stay as raw strings without parsing.
        /// </summary>
        private Install MapInstallDeploymentMethod(DeploymentManifestMethod deploy)
        {
            return new Install
            {
                Type = deploy.Type,
                RetryCount = GetNullableInt(deploy.Key, "RetryCount"),
                RetryIntervalMins = GetNullableInt(deploy.Key, "RetryInterval"),
                ForceReboot = GetNullableBool(deploy.Key, "ForceReboot"),
                PerformReboot = GetNullableBool(deploy.Key, "PerformReboot"),
                UseElevatedToken = GetNullableBool(deploy.Key, "UseElevatedToken"),
                MaxExecuteTimeoutMins = GetNullableInt(deploy.Key, "MaxExecuteTimeout"),
                CommandLine = GetKey(deploy.Key, "CommandLine"),
                CheckExitCode = GetNullableBool(deploy.Key, "CheckExitCode"),
                SuccessExitCode = GetKey(deploy.Key, "SuccessExitCodeList"),
                RebootExitCode = GetKey(deploy.Key, "RebootExitCodeList"),
                DeploymentOptionsHash = GetKey(deploy.Key, "DeploymentOptionsHash")
            };
        }

        /// <summary>
        /// Reads the same keys as install, except DeploymentOptionsHash, which is not read for
        /// uninstall.
        /// </summary>
        private UnInstall MapUnInstallDeploymentMethod(DeploymentManifestMethod unintallDeployOptions)
        {
            return new UnInstall
            {
                Type = unintallDeployOptions.Type,
                RetryCount = GetNullableInt(unintallDeployOptions.Key, "RetryCount"),
                RetryIntervalMins = GetNullableInt(unintallDeployOptions.Key, "RetryInterval"),
                ForceReboot = GetNullableBool(unintallDeployOptions.Key, "ForceReboot"),
                PerformReboot = GetNullableBool(unintallDeployOptions.Key, "PerformReboot"),
                UseElevatedToken = GetNullableBool(unintallDeployOptions.Key, "UseElevatedToken"),
                MaxExecuteTimeoutMins = GetNullableInt(unintallDeployOptions.Key, "MaxExecuteTimeout"),
                CommandLine = GetKey(unintallDeployOptions.Key, "CommandLine"),
                CheckExitCode = GetNullableBool(unintallDeployOptions.Key, "CheckExitCode"),
                SuccessExitCode = GetKey(unintallDeployOptions.Key, "SuccessExitCodeList"),
                RebootExitCode = GetKey(unintallDeployOptions.Key, "RebootExitCodeList")
            };
        }

        /// <summary>
        /// Only five values are read for a detect command: type, exit-code check, command line,
        /// success exit codes and elevated token.
        /// </summary>
        private Detect MapDetectDeploymentMethod(DeploymentManifestMethod deploy)
        {
            return new Detect
            {
                Type = deploy.Type,
                CheckExitCode = GetNullableBool(deploy.Key, "CheckExitCode"),
                CommandLine = GetKey(deploy.Key, "CommandLine"),
                SuccessExitcode = GetKey(deploy.Key, "SuccessExitCodeList"),
                UseElevatedToken = GetNullableBool(deploy.Key, "UseElevatedToken")
            };
        }

        /// <summary>
        /// Takes the first key whose name matches exactly and case-sensitively. It returns null
        /// when no key matches, otherwise the parsed value, which is also null when the text is not
        /// a number; for example RetryCount "3" gives 3 and RetryCount "" gives null.
        /// </summary>
        private int? GetNullableInt(IEnumerable<DeploymentManifestMethodKey> keys, string key)
        {
            var keyValue = keys.FirstOrDefault(x => x.Name == key);

            if (keyValue == null)
            {
                return null;
            }

            return keyValue.Value.ToNullableInt();
        }

        /// <summary>
        /// Returns the first matching key's raw value, or null when no key has that name.
        /// </summary>
        private string GetKey(IEnumerable<DeploymentManifestMethodKey> keys, string key)
        {
            var keyValue = keys.FirstOrDefault(x => x.Name == key);
            
            return keyValue?.Value;
        }

        /// <summary>
        /// Works like GetNullableInt, with the same first-match and null rules, but parses the
        /// value as a bool.
        /// </summary>
        private bool? GetNullableBool(IEnumerable<DeploymentManifestMethodKey> keys, string key)
        {
            var keyValue = keys.FirstOrDefault(x => x.Name == key);

            if (keyValue == null)
            {
                return null;
            }

            return keyValue.Value.ToNullableBool();
        }
    }
}
