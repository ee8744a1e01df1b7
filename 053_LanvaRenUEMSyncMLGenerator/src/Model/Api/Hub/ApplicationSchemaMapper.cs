/*
 * Turns an application's details into XML manifests and returns them with install settings in an
 * ApplicationResponse. For the application and for each of its dependencies it builds one content
 * manifest, through ContentManifestMapper, and one deployment manifest. A deployment manifest
 * points to its content manifest through the same BlobUuid. It also carries data contingency
 * properties, requirement conditions, and install, uninstall and optional detect methods, each
 * method holding a list of named string keys. Only the top-level application's deployment manifest
 * lists dependencies, so dependency chains are flattened to one level. The Windows extended
 * properties of the deployment configuration drive most of the output and are read without null
 * checks in several places.
 */
using LanvaRen.UEM.SyncML.Generator.Model.Api.Windows;
using LanvaRen.UEM.SyncML.Generator.Util;
using LanvaRen.UEM.SyncML.Generator.Xsd;
using DirectoryQuery = LanvaRen.UEM.SyncML.Generator.Xsd.DirectoryQuery;
using FileQuery = LanvaRen.UEM.SyncML.Generator.Xsd.FileQuery;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LanvaRen.UEM.SyncML.Generator.Model.Api.Hub
{
    /// <summary>
    /// Holds no per-call state apart from the shared content mapper, so one instance can map many
    /// applications in turn.
    /// </summary>
    public class ApplicationSchemaMapper
    {
        /// <summary>
        /// Key names written into the Key arrays of the install, uninstall and detect methods.
        /// </summary>
        private const string RetryCount = "RetryCount";
        private const string RetryInterval = "RetryInterval";
        private const string ForceReboot = "ForceReboot";
        private const string PerformReboot = "PerformReboot";
        private const string UseElevatedToken = "UseElevatedToken";
        private const string MaxExecuteTimeout = "MaxExecuteTimeout";
        private const string CommandLine = "CommandLine";
        private const string CheckExitCode = "CheckExitCode";
        private const string SuccessExitCodeList = "SuccessExitCodeList";
        private const string RebootExitCodeList = "RebootExitCodeList";
        private const string DeploymentOptionsHash = "DeploymentOptionsHash";

        /// <summary>
        /// Reused for every content manifest; the shown ContentManifestMapper keeps only constants,
        /// so sharing it carries nothing from one call to the next.
        /// </summary>
        private readonly ContentManifestMapper contentManifestMapper = new ContentManifestMapper();

        /// <summary>
        /// Builds two parallel lists in which index 0 holds the main application's manifests and
        /// each later index holds one dependency, in the order Dependencies yields them;
        /// DependencyApps follows the same order. For an application with dependencies A and B,
        /// ContentManifests and DeploymentManifests each get three entries: main, A, B.
        /// </summary>
        public ApplicationResponse MapApplicationDetails(ApplicationDetails applicationDetails)
        {
            var contentManifests = new List<string>();
            var deploymentManifests = new List<string>();
            var applicationIdentifier = applicationDetails.VersionIdentifier;

            List<DependencyAppDetails> dependencyApps = new List<DependencyAppDetails>();
            contentManifests.Add(MapContentManifest(applicationIdentifier, applicationDetails));
            deploymentManifests.Add(MapDeploymentManifest(applicationIdentifier, applicationDetails));
            applicationDetails.Dependencies.ToList().ForEach(dependencyApplication =>
            {
                var dependencyApplicationIdentifier = dependencyApplication.VersionIdentifier;
                contentManifests.Add(MapContentManifest(dependencyApplicationIdentifier, dependencyApplication));
                // Passing true keeps a dependency's own manifest from listing dependencies, so
                // nested dependencies are not followed.
                deploymentManifests.Add(MapDeploymentManifest(dependencyApplicationIdentifier, dependencyApplication, true));
                // InstallContext comes out null when the dependency's extended properties are not
                // WindowsExtendedProperties.
                dependencyApps.Add(new DependencyAppDetails { ApplicationIdentifier = dependencyApplication.VersionIdentifier,InstallContext= (dependencyApplication.DeploymentConfiguration.ExtendedProperties as WindowsExtendedProperties)?.DeploymentMethod.InstallContext });
            });

            // InstallContext and PolicyData use an as-cast and become null for non-Windows
            // properties, while InstallMode uses a direct cast and so throws InvalidCastException
            // in that case.
            return new ApplicationResponse
            {
                ContentManifests = contentManifests,
                DeploymentManifests = deploymentManifests,
                ApplicationIdentifier = applicationDetails.VersionIdentifier,
                InstallContext = (applicationDetails.DeploymentConfiguration.ExtendedProperties as WindowsExtendedProperties)?.DeploymentMethod.InstallContext,
                InstallMode = ((WindowsExtendedProperties)applicationDetails.DeploymentConfiguration.ExtendedProperties).DeploymentMethod.InstallMode,
                PolicyData = (applicationDetails.DeploymentConfiguration.ExtendedProperties  as WindowsExtendedProperties)?.PolicyData,
                DependencyApps = dependencyApps
            };
        }

        /// <summary>
        /// The content manifest's identity is the BlobUuid of the Windows deployment method, the
        /// same value MapDeploymentManifest writes as ContentManifestIdentity, which ties the two
        /// manifests together.
        /// </summary>
        public string MapContentManifest(string transactionIdentifier, ApplicationDetails applicationDetail)
        {
            var windowsProperties = applicationDetail.DeploymentConfiguration.ExtendedProperties as WindowsExtendedProperties;            
            return XmlUtil.CreateXml(contentManifestMapper.CreateContentManifest(windowsProperties?.DeploymentMethod?.BlobUuid, applicationDetail.DistributionContents));
        }

        /// <summary>
        /// Serialises one deployment manifest. The Windows properties must be present, because
        /// MapDataContingencies and MapDeploymentMethods read them directly and a null fails there.
        /// </summary>
        public string MapDeploymentManifest(string transactionIdentifier, ApplicationDetails applicationDetails, bool isDependentApp = false)
        {
            var applicationIdentifier = applicationDetails.VersionIdentifier;
            var windowsProperties = applicationDetails.DeploymentConfiguration.ExtendedProperties as WindowsExtendedProperties;

            // Same BlobUuid as the identity of the content manifest built in MapContentManifest.
            var contentManifestIdentity = new ContentManifestIdentity { Id = windowsProperties?.DeploymentMethod.BlobUuid };
            var dataContingencies = MapDataContingencies(windowsProperties);
            var deploymentMethods = MapDeploymentMethods(windowsProperties);

            // Revision must convert to a byte, 0 to 255, because Convert.ToByte throws for values
            // outside that range. Id is the version identifier, which the dependency entries of a
            // parent manifest refer to.
            var deploymentManifestIdentity = new DeploymentManifestIdentity
            {
                Id = applicationIdentifier,
                Name = applicationDetails.Name,
                Version = applicationDetails.Version,
                Architecture = windowsProperties?.DeploymentMethod.Architecture,
                Revision = Convert.ToByte(applicationDetails.InternalVersion),
                DeploymentVersionUuid = applicationDetails.DeploymentVersionUuid
            };

            // Requirements pass through from the deployment conditions unchanged, and Properties
            // keep the order produced by MapDataContingencies.
            var model = new DeploymentManifest
            {
                ContentManifestIdentity = contentManifestIdentity,
                Identity = deploymentManifestIdentity,
                Properties = dataContingencies.ToArray(),
                Requirements = applicationDetails.DeploymentConfiguration.Conditions.ToArray(),
                Deploy = deploymentMethods.ToArray()
            };

            // Only a top-level manifest gets dependency entries; dependency manifests leave
            // Dependencies unset.
            if (!isDependentApp)
            {
                List<DeploymentManifestDependency> dependencies = new List<DeploymentManifestDependency>();
                foreach (var dependency in applicationDetails.Dependencies)
                {
                    // Id and DeploymentManifestId both use the dependency's version identifier,
                    // matching the Identity.Id of that dependency's own manifest; AutoInstall and
                    // Fatal are always true.
                    var manifestdependency = new DeploymentManifestDependency { Id = dependency.VersionIdentifier,AutoInstall=true,Fatal=true, DeploymentManifestId = dependency.VersionIdentifier};
                    dependencies.Add(manifestdependency);
                }
                model.Dependencies = dependencies.ToArray();
            }

            return XmlUtil.CreateXml(model);
        }
        

        /// <summary>
        /// Returns install, then uninstall, then at most one detect method, so the list has two or
        /// three entries in that order.
        /// </summary>
        private List<DeploymentManifestMethod> MapDeploymentMethods(WindowsExtendedProperties windowsProperties)
        {
            var deploymentMethods = new List<DeploymentManifestMethod>();
            var deploymentMethod = windowsProperties.DeploymentMethod;
            var installMethod = MapInstallMethod(deploymentMethod);
            deploymentMethods.Add(installMethod);

            var uninstallMethod = MapUninstallMethod(deploymentMethod);
            deploymentMethods.Add(uninstallMethod);

            // An EXEC detect block takes precedence over a detect condition, so when both are set
            // the condition is dropped. With neither, no detect method is added.
            if (deploymentMethod.Detect != null && deploymentMethod.Detect.Type == "EXEC")
            {
                var detectMethod = MapDetectMethod(deploymentMethod);
                deploymentMethods.Add(detectMethod);
            }
            else if (!string.IsNullOrWhiteSpace(deploymentMethod.DetectCondition))
            {
                // A condition detect carries the condition text instead of keys.
                var conditionDeploymentMethod = new DeploymentManifestMethod
                {
                    Id = DeploymentManifestMethodID.detect,
                    Type = "CONDITION",
                    Condition = windowsProperties.DeploymentMethod.DetectCondition
                };
                deploymentMethods.Add(conditionDeploymentMethod);
            }
            return deploymentMethods;
        }

        /// <summary>
        /// Maps each data contingency by its Type string, and any other type adds nothing. Output
        /// order follows input order, and one input can yield zero, one or two properties.
        /// </summary>
        private List<DeploymentManifestProperty> MapDataContingencies(WindowsExtendedProperties windowsProperties)
        {
            var deploymentManifestProperties = new List<DeploymentManifestProperty>();
            foreach (var property in windowsProperties.DataContingencies.Properties)
            {
                switch (property.Type)
                {
                    case "RegistryQuery":
                        var registryQueryDetails = property as WindowsDataContingenciesRegistryQuery;
                        var deploymentManifestProperty = MapRegistryQueryDataContingency(registryQueryDetails);
                        deploymentManifestProperties.Add(deploymentManifestProperty);
                        break;
                    // An MSI query with both a product code and an upgrade code becomes two
                    // properties that share the same Id and version bounds; with neither it adds
                    // nothing.
                    case "MSIQuery":
                        var msiQueryDetails = property as WindowsDataContingenciesMSIQuery;
                        if (msiQueryDetails?.ProductCode != null)
                        {
                            // CheckEquals is written as lower-case text, or left null when unset.
                            var msiProductQuery = new MSIQuery {ProductCode = msiQueryDetails.ProductCode,
                                MinVersion = msiQueryDetails.MinVersion,
                                MaxVersion = msiQueryDetails.MaxVersion,
                                CheckEquals = msiQueryDetails.CheckEquals == null ? null : msiQueryDetails.CheckEquals.ToString().ToLowerInvariant()
                            };
                            var deploymentManifestMsiProductCodeQueryProperty = new DeploymentManifestProperty { Id = msiQueryDetails.Id, Item = msiProductQuery };
                            deploymentManifestProperties.Add(deploymentManifestMsiProductCodeQueryProperty);
                        }
                        if (msiQueryDetails?.UpgradeCode != null)
                        {
                            var msiUpgradeQuery = new MSIQuery {UpgradeCode = msiQueryDetails.UpgradeCode,
                                MinVersion = msiQueryDetails.MinVersion,
                                MaxVersion = msiQueryDetails.MaxVersion,
                                CheckEquals = msiQueryDetails.CheckEquals == null ? null : msiQueryDetails.CheckEquals.ToString().ToLowerInvariant()
                            };
                            var deploymentManifestProperty1 = new DeploymentManifestProperty {Id = msiQueryDetails.Id, Item = msiUpgradeQuery};
                            deploymentManifestProperties.Add(deploymentManifestProperty1);
                        }
                        break;
                    case "DirectoryQuery":
                        var directoryQueryDetails = property as WindowsDataContingenciesDirectoryQuery;
                        var deploymentManifestProperty3 = MapDirectoryQueryDataContingency(directoryQueryDetails);
                        deploymentManifestProperties.Add(deploymentManifestProperty3);
                        break;
                    case "GetDiskFreeSpaceEx":
                        var diskFreeSpaceDataContingenciesDetails = property as WindowsDataContingenciesGetDiskFreeSpaceEx;

                        var getDiskFreeSpaceExItem = new GetDiskFreeSpaceEx {VolumePropertyId = diskFreeSpaceDataContingenciesDetails?.VolumePropertyId};

                        // The Id is always SystemDriveFreeDiskSpace, whatever Id the input
                        // property has.
                        var deploymentManifestProperty4 = new DeploymentManifestProperty {Id = "SystemDriveFreeDiskSpace", Item = getDiskFreeSpaceExItem};
                        deploymentManifestProperties.Add(deploymentManifestProperty4);
                        break;
                }
            }
            return deploymentManifestProperties;
        }

        /// <summary>
        /// Builds a registry query, optionally nesting a directory query and, inside that, a file
        /// query; each nested level is added only when the input has it.
        /// </summary>
        private DeploymentManifestProperty MapRegistryQueryDataContingency(WindowsDataContingenciesRegistryQuery registryQueryDetails)
        {
            var registryQuery = new RegistryQuery
            {
                Key = registryQueryDetails.Key,
                SubKey = registryQueryDetails.Subkey,
                ValueName = registryQueryDetails.ValueName,
                ValueType = registryQueryDetails.ValueType,
                Win64 = registryQueryDetails.Win64
            };

            if (registryQueryDetails.DirectoryQuery != null)
            {
                var directoryQuery = new DirectoryQuery
                {
                    Path = registryQueryDetails.DirectoryQuery.Path,
                    Win64 = registryQueryDetails.DirectoryQuery.Win64
                };

                if (registryQueryDetails.DirectoryQuery.FileQuery != null)
                {
                    // Sizes of zero or less leave MinSize and MaxSize null, so MinSize 0 and
                    // MaxSize 2048 give MinSize null and MaxSize "2048". A MinDate of
                    // DateTime.MinValue counts as unset through MinDateSpecified.
                    var fileQuery = new FileQuery
                    {
                        Name = registryQueryDetails.DirectoryQuery.FileQuery.Name,
                        MaxDate = registryQueryDetails.DirectoryQuery.FileQuery.MaxDate,
                        MaxSize = registryQueryDetails.DirectoryQuery.FileQuery.MaxSize > 0 ? registryQueryDetails.DirectoryQuery.FileQuery.MaxSize.ToString() : null,
                        MaxVersion = registryQueryDetails.DirectoryQuery.FileQuery.MaxVersion,
                        MinDate = registryQueryDetails.DirectoryQuery.FileQuery.MinDate,
                        MinDateSpecified = registryQueryDetails.DirectoryQuery.FileQuery.MinDate != DateTime.MinValue,
                        MinSize = registryQueryDetails.DirectoryQuery.FileQuery.MinSize > 0 ? registryQueryDetails.DirectoryQuery.FileQuery.MinSize.ToString() : null,
                        MinVersion = registryQueryDetails.DirectoryQuery.FileQuery.MinVersion,
                        CheckEquals = registryQueryDetails.DirectoryQuery.FileQuery.CheckEquals == null ? null : registryQueryDetails.DirectoryQuery.FileQuery.CheckEquals.ToString().ToLowerInvariant()
                    };
                    directoryQuery.Item = fileQuery;
                }
                registryQuery.Item = directoryQuery;
            }

            return new DeploymentManifestProperty
            {
                Id = registryQueryDetails.Id,
                Item = registryQuery
            };
        }

        /// <summary>
        /// Unlike the registry variant, FileQuery is required here and read without a null check.
        /// The size rules match: sizes above zero become strings and other sizes stay unset.
        /// </summary>
        private DeploymentManifestProperty MapDirectoryQueryDataContingency(WindowsDataContingenciesDirectoryQuery directoryQueryDetails)
        {
            var fileQuery = new FileQuery {
                Name = directoryQueryDetails.FileQuery.Name,
                MaxDate = directoryQueryDetails.FileQuery.MaxDate,
                MaxVersion = directoryQueryDetails.FileQuery.MaxVersion,
                MinDate = directoryQueryDetails.FileQuery.MinDate,
                MinDateSpecified = directoryQueryDetails.FileQuery.MinDate != DateTime.MinValue,
                MinVersion = directoryQueryDetails.FileQuery.MinVersion,
                CheckEquals = directoryQueryDetails.FileQuery.CheckEquals == null ? null : directoryQueryDetails.FileQuery.CheckEquals.ToString().ToLowerInvariant()
            };

            if (directoryQueryDetails.FileQuery.MinSize > 0)
            {
                fileQuery.MinSize = directoryQueryDetails.FileQuery.MinSize.ToString();
            }
            if (directoryQueryDetails.FileQuery.MaxSize > 0)
            {
                fileQuery.MaxSize = directoryQueryDetails.FileQuery.MaxSize.ToString();
            }

            // The file query is always attached, so every directory query property built here
            // carries one.
            var directoryQuery = new DirectoryQuery { Item = fileQuery, Path = directoryQueryDetails.Path, Win64 = directoryQueryDetails.Win64 };

            var deploymentManifestProperty = new DeploymentManifestProperty
            {
                Id = directoryQueryDetails.Id,
                Item = directoryQuery
            };
            return deploymentManifestProperty;
        }

        /// <summary>
        /// Called only for an EXEC detect block. Key order is UseElevatedToken, CommandLine when
        /// not blank, CheckExitCode, then SuccessExitCodeList when not blank.
        /// </summary>
        private DeploymentManifestMethod MapDetectMethod(DeploymentMethod deploymentMethod)
        {
            // Null flags become "false" through GetValue.
            var manifestMethodKeys = new List<DeploymentManifestMethodKey>
            {
                new DeploymentManifestMethodKey { Name = UseElevatedToken, Value = this.GetValue(deploymentMethod.Detect.UseElevatedToken) }
            };
            if (!string.IsNullOrWhiteSpace(deploymentMethod.Detect.CommandLine))
            {
                manifestMethodKeys.Add(new DeploymentManifestMethodKey { Name = CommandLine, Value = deploymentMethod.Detect.CommandLine });
            }
            manifestMethodKeys.Add(new DeploymentManifestMethodKey { Name = CheckExitCode, Value = this.GetValue(deploymentMethod.Detect.CheckExitCode) });
            if (!string.IsNullOrWhiteSpace(deploymentMethod.Detect.SuccessExitcode))
            {
                manifestMethodKeys.Add(new DeploymentManifestMethodKey { Name = SuccessExitCodeList, Value = deploymentMethod.Detect.SuccessExitcode });
            }
            return new DeploymentManifestMethod { Id = DeploymentManifestMethodID.detect, Type = deploymentMethod.Detect.Type, Key = manifestMethodKeys.ToArray() };
        }

        /// <summary>
        /// Keys go out in a fixed order. RetryCount, RetryInterval and MaxExecuteTimeout appear
        /// only when they have values, the reboot and elevation flags always appear, and
        /// CommandLine comes last even when it is null.
        /// </summary>
        private DeploymentManifestMethod MapUninstallMethod(DeploymentMethod deploymentMethod)
        {
            var manifestMethodKeys = new List<DeploymentManifestMethodKey>();

            if (deploymentMethod.UnInstall.RetryCount.HasValue)
            {
                manifestMethodKeys.Add(new DeploymentManifestMethodKey { Name = RetryCount, Value = deploymentMethod.UnInstall.RetryCount.Value.ToString() });
            }
            if (deploymentMethod.UnInstall.RetryIntervalMins.HasValue)
            {
                manifestMethodKeys.Add(new DeploymentManifestMethodKey { Name = RetryInterval, Value = deploymentMethod.UnInstall.RetryIntervalMins.Value.ToString() });
            }
            manifestMethodKeys.Add(new DeploymentManifestMethodKey { Name = ForceReboot, Value = this.GetValue(deploymentMethod.UnInstall.ForceReboot) });
            manifestMethodKeys.Add(new DeploymentManifestMethodKey { Name = PerformReboot, Value = this.GetValue(deploymentMethod.UnInstall.PerformReboot) });
            manifestMethodKeys.Add(new DeploymentManifestMethodKey { Name = UseElevatedToken, Value = this.GetValue(deploymentMethod.UnInstall.UseElevatedToken) });
            if (deploymentMethod.UnInstall.MaxExecuteTimeoutMins.HasValue)
            {
                manifestMethodKeys.Add(new DeploymentManifestMethodKey { Name = MaxExecuteTimeout, Value = deploymentMethod.UnInstall.MaxExecuteTimeoutMins.Value.ToString() });
            }
            manifestMethodKeys.Add(new DeploymentManifestMethodKey { Name = CommandLine, Value = deploymentMethod.UnInstall.CommandLine });
            return new DeploymentManifestMethod
            {
                Id = DeploymentManifestMethodID.uninstall,
                Type = deploymentMethod.UnInstall.Type,
                Key = manifestMethodKeys.ToArray()
            };
        }

        /// <summary>
        /// Same key layout as uninstall, followed by CheckExitCode, the exit code lists and the
        /// options hash.
        /// </summary>
        private DeploymentManifestMethod MapInstallMethod(DeploymentMethod deploymentMethod)
        {
            var manifestMethodKeys = new List<DeploymentManifestMethodKey>();
            if (deploymentMethod.Install.RetryCount.HasValue)
            {
                manifestMethodKeys.Add(new DeploymentManifestMethodKey { Name = RetryCount, Value = deploymentMethod.Install.RetryCount.Value.ToString() });
            }
            if (deploymentMethod.Install.RetryIntervalMins.HasValue)
            {
                manifestMethodKeys.Add(new DeploymentManifestMethodKey { Name = RetryInterval, Value = deploymentMethod.Install.RetryIntervalMins.Value.ToString() });
            }
            manifestMethodKeys.Add(new DeploymentManifestMethodKey { Name = ForceReboot, Value = this.GetValue(deploymentMethod.Install.ForceReboot) });
            manifestMethodKeys.Add(new DeploymentManifestMethodKey { Name = PerformReboot, Value = this.GetValue(deploymentMethod.Install.PerformReboot) });
            manifestMethodKeys.Add(new DeploymentManifestMethodKey { Name = UseElevatedToken, Value = this.GetValue(deploymentMethod.Install.UseElevatedToken) });
            if (deploymentMethod.Install.MaxExecuteTimeoutMins.HasValue)
            {
                manifestMethodKeys.Add(new DeploymentManifestMethodKey { Name = MaxExecuteTimeout, Value = deploymentMethod.Install.MaxExecuteTimeoutMins.Value.ToString() });
            }
            manifestMethodKeys.Add(new DeploymentManifestMethodKey { Name = CommandLine, Value = deploymentMethod.Install.CommandLine });
            // CheckExitCode is always written, as "false" when null, but the exit code lists
            // follow only when it is true.
            manifestMethodKeys.Add(new DeploymentManifestMethodKey { Name = CheckExitCode, Value = this.GetValue(deploymentMethod.Install.CheckExitCode) });
            // A null or false CheckExitCode skips both lists even if SuccessExitCode or
            // RebootExitCode is set. With CheckExitCode true, SuccessExitCode "0" and an empty
            // RebootExitCode, only SuccessExitCodeList is added.
            if (deploymentMethod.Install.CheckExitCode != null)
            {
                var checkExitCode = deploymentMethod.Install.CheckExitCode.Value;
                if (checkExitCode)
                {
                    if (!string.IsNullOrEmpty(deploymentMethod.Install.SuccessExitCode))
                    {
                        manifestMethodKeys.Add(new DeploymentManifestMethodKey { Name = SuccessExitCodeList, Value = deploymentMethod.Install.SuccessExitCode });
                    }
                    if (!string.IsNullOrEmpty(deploymentMethod.Install.RebootExitCode))
                    {
                        manifestMethodKeys.Add(new DeploymentManifestMethodKey { Name = RebootExitCodeList, Value = deploymentMethod.Install.RebootExitCode });
                    }
                }
            }
            // The hash key is added only for non-blank text.
            if (!string.IsNullOrWhiteSpace(deploymentMethod.Install.DeploymentOptionsHash))
            {
                manifestMethodKeys.Add(new DeploymentManifestMethodKey { Name = DeploymentOptionsHash, Value = deploymentMethod.Install.DeploymentOptionsHash });
            }
            return new DeploymentManifestMethod { Id = DeploymentManifestMethodID.install, Type = deploymentMethod.Install.Type, Key = manifestMethodKeys.ToArray() };
        }

        /// <summary>
        /// Turns a nullable value into lower-case text and treats null as the type's default, so
        /// null and false both give "false" and true gives "true".
        /// </summary>
        private string GetValue<T>(T? value) where T : struct
        {
            return value.GetValueOrDefault().ToString().ToLowerInvariant();
        }
    }
}
