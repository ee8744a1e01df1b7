/*
 * Turns a collected AppCollectionEntity into the protobuf request model for the unified
 * application sample. Inventory apps are mapped first. Each managed app is then matched against
 * those mapped entries and is either merged into the matching entry or appended as a separate
 * managed-only entry, so one request carries both lists. A failed inventory list fails the build,
 * while a failed managed list still yields an Ok request flagged as partial. The three
 * MapToSampleModel overloads do the mapping: one for inventory data, one that creates an entry
 * from a managed app, and one that overlays managed data on an existing entry.
 */
using LanvaRen.UEM.SamplesDataModel.UnifiedAppSampling;
using VELVEREN.Win32.Agent.Entity.ApplicationDetails;
using VELVEREN.Win32.Utilities.Extensions;
using Google.Protobuf;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using EvviNo.Hub.Win32Agent.Common.FuncResult;
using EvviNo.Hub.Win32Agent.Workflow.Entities;

namespace EvviNo.Hub.DeviceManagementResources.Apps.UnifiedAppSample
{
    /// <inheritdoc />
    public class UnifiedAppSampleBuilder : IUnifiedAppSampleBuilder
    {
        private readonly ILogger<UnifiedAppSampleBuilder> _logger;

        /// <summary>
        /// Constructor for UnifiedAppSampleBuilder.
        /// </summary>
        /// <param name="logger">Logger instance</param>
        public UnifiedAppSampleBuilder(ILogger<UnifiedAppSampleBuilder> logger)
        {
            _logger = logger;
        }

        /// <inheritdoc />
        public Result<ApplicationSampleRequestV1Model> BuildUnifiedAppSample(AppCollectionEntity appCollectionEntity)
        {
            try
            {
                var sampleRequestModel = new ApplicationSampleRequestV1Model();
                var inventoryApplicationSamples = new List<ApplicationSampleV1Model>();

                // A privacy-skipped inventory is an empty Ok list and passes this check.
                if (appCollectionEntity.InventoryAppsCollection.IsFailure)
                {
                    return Result.Fail(sampleRequestModel);
                }

                // An empty or whitespace user UUID is sent as an empty ByteString. Any other value
                // must parse as a Guid, or Guid.Parse throws and the catch below returns a failed
                // Result. The bytes follow Guid.ToByteArray ordering.
                sampleRequestModel.UserUuid = string.IsNullOrWhiteSpace(appCollectionEntity.UserUuid) ? ByteString.Empty : ByteString.CopyFrom(Guid.Parse(appCollectionEntity.UserUuid).ToByteArray());

                //mapping inventory apps
                MapToSampleModel(inventoryApplicationSamples, appCollectionEntity.InventoryAppsCollection.Value);

                if (appCollectionEntity.ManagedAppsCollection.IsFailure)
                {
                    _logger.LogError("Managed app collection failed, sending only inventory : {@appcollectionentity}", appCollectionEntity);

                    sampleRequestModel.ApplicationSamples.Add(inventoryApplicationSamples);
                    // The inventory entries are still sent, and the request is marked partial
                    // because managed data could not be collected.
                    sampleRequestModel.IsPartialSample = true;
                    return Result.Ok(sampleRequestModel);
                }

                var managedApps = appCollectionEntity.ManagedAppsCollection.Value;
                // Managed apps with no inventory match collect here and are appended after all
                // inventory entries, so inventory order comes first.
                var managedOnlyAppsCollection = new List<ApplicationSampleV1Model>();

                foreach (var managedApp in managedApps)
                {
                    // Product code for EXE App and Bundle Identifier for MSI app will be same.
                    var identifiedInventoryApp = inventoryApplicationSamples.FirstOrDefault(a => (a.VersionIdentifier.Equals(managedApp.BuildVersion, StringComparison.InvariantCultureIgnoreCase) ||
                                                (a.BundleIdentifier.Equals(managedApp.ProductCode, StringComparison.InvariantCultureIgnoreCase) && a.Version.Equals(managedApp.Version, StringComparison.InvariantCultureIgnoreCase))) && a.ReportedName.Equals(managedApp.Name!, StringComparison.InvariantCulture));
                                                
                    // The match is the first inventory entry whose VersionIdentifier equals
                    // the managed BuildVersion, or whose BundleIdentifier equals the managed
                    // ProductCode with an equal Version, all compared ignoring case, and whose
                    // reported name also equals the managed name exactly, case included. For
                    // example, inventory "Foo" and managed "foo" with the same build version give
                    // two separate entries. Merging edits the inventory entry in place.
                    if (identifiedInventoryApp != null)
                    {
                        _logger.LogDebug("Managed app found in inventory : {@managedApp} for user : {userUuid}", managedApp, appCollectionEntity.UserUuid);

                        MapToSampleModel(managedApp, identifiedInventoryApp);
                    }
                    else
                    {
                        managedOnlyAppsCollection.Add(MapToSampleModel(managedApp));
                    }
                }

                inventoryApplicationSamples.AddRange(managedOnlyAppsCollection);
                sampleRequestModel.ApplicationSamples.Add(inventoryApplicationSamples);
                return Result.Ok(sampleRequestModel);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "The App data building failed {@appCollectionEntity}.", appCollectionEntity);
            }

            // Reached only after an exception; a new empty model is returned rather than the
            // partly built one.
            return Result.Fail(new ApplicationSampleRequestV1Model());

        }

        /// <summary>
        /// Maps application data to sample model.
        /// </summary>
        /// <param name="applicationSampleV1Model">Application sample model</param>
        /// <param name="applicationDatas">Application data list</param>
        private void MapToSampleModel(IList<ApplicationSampleV1Model> applicationSampleV1Model, IList<ApplicationData> applicationDatas)
        {
            // Each inventory app yields one entry with IsInstalled set to true. Null strings
            // become empty strings because protobuf string fields reject null.
            foreach (var app in applicationDatas)
            {
                // Architecture is mapped by enum name: any ArchitectureType whose name has no
                // matching ApplicationArchitecture member becomes Unknown.
                var sampleModel = new ApplicationSampleV1Model
                {
                    ApplicationArchitecture = Enum.TryParse<ApplicationArchitecture>(app.ArchitectureType.ToString(), out var appArchitecture) ? appArchitecture : ApplicationArchitecture.Unknown,
                    BundleIdentifier = app.BundleIdentifier ?? string.Empty,
                    DistributorIdentifier = app.DistributorId ?? string.Empty,
                    DynamicSize = app.AppSize,
                    InstalledDate = app.InstalledDate.AsValidUtcIso(),
                    InstalledLanguage = app.InstalledLanguage ?? string.Empty,
                    InstalledLocation = app.InstalledLocation ?? string.Empty,
                    IsApplicationDeviceScoped = app.IsDeviceScope,
                    IsInstalled = true,
                    IsSystemApp = app.IsSystemApp,
                    QuietUninstallString = app.QuietUninstallString ?? string.Empty,
                    ReportedName = app.Name ?? string.Empty,
                    ReportedPublisher = app.ReportedPublisher ?? string.Empty,
                    ReportedVersion = app.Version ?? string.Empty,
                    ReportedType = (ApplicationReportedType)app.Type,
                    UninstallString = app.UnInstallString ?? string.Empty,
                    Version = app.Version ?? string.Empty,
                    VersionIdentifier = app.BuildVersion ?? string.Empty,
                    SampleSource = SampleSource.UnifiedApplist,
                };

                // Entries named as either Sfd agent (ignoring case) get the fixed bundle
                // identifier and an installed, managed Management block. A later merge with a
                // managed app replaces this block entirely.
                var reportedApp = app.Name;
                if (reportedApp != null
                    && (reportedApp.Equals("EvteTo SfdAgent", StringComparison.OrdinalIgnoreCase)
                    || reportedApp.Equals("EvviNo SfdAgent", StringComparison.OrdinalIgnoreCase)))
                {
                    sampleModel.BundleIdentifier = "com.lanvaren.appdeployment";
                    sampleModel.Management = new DeviceApplicationManagement
                    {
                        IsManaged = true,
                        Status = ApplicationStatus.Installed
                    };
                }

                applicationSampleV1Model.Add(sampleModel);
            }
        }

        /// <summary>
        /// Overloaded MapToSampleModel
        /// </summary>
        /// <param name="app">Managed app</param>
        private ApplicationSampleV1Model MapToSampleModel(ManagedApp app)
        {
            // Creates a managed-only entry. An AppDeploymentVersionUuid that is not a valid Guid
            // becomes an empty ByteString. A Status naming no ApplicationStatus member (ignoring
            // case) becomes Normal; for example "installed" maps to Installed.
            var sampleModel = new ApplicationSampleV1Model
            {
                ApplicationUuid = ByteString.CopyFrom(app.ApplicationUuid.ToByteArray()),
                Type = Enum.TryParse<ApplicationType>(app.ApplicationSourceType, true, out var type) ? type : ApplicationType.Public,
                IsApplicationDeviceScoped = app.IsDeviceScope,
                IsInstalled = app.IsInstalled,
                ReportedName = app.Name ?? string.Empty,
                Version = app.Version ?? string.Empty,
                VersionIdentifier = app.BuildVersion ?? string.Empty,
                BundleIdentifier = app.BundleIdentifier ?? string.Empty,
                SampleSource = SampleSource.UnifiedApplist,
                Management = new DeviceApplicationManagement
                {
                    DeploymentVersionUuid = Guid.TryParse(app.AppDeploymentVersionUuid, out Guid deploymentUuid) ? ByteString.CopyFrom(deploymentUuid.ToByteArray()) : ByteString.Empty,
                    IsManaged = true,
                    Status = Enum.TryParse(app.Status, ignoreCase: true, out ApplicationStatus status) ? status : ApplicationStatus.Unknown
                }
            };

            // Statistics are present only for installed Exe apps, and only when branch cache was
            // enabled at collection time.
            if (app.P2PCacheStatistics != null)
            {
                sampleModel.Management.P2PBranchCache = app.P2PCacheStatistics;
            }

            return sampleModel;
        }

        /// <summary>
        /// Overloaded MapToSampleModel
        /// </summary>
        /// <param name="app">Managed app</param>
        /// <param name="applicationSampleModel">Sample model to update</param>
        private void MapToSampleModel(ManagedApp app, ApplicationSampleV1Model applicationSampleModel)
        {
            // Keeps the inventory bundle identifier when the managed one is blank; otherwise the
            // managed value wins.
            applicationSampleModel.BundleIdentifier = string.IsNullOrWhiteSpace(app.BundleIdentifier)
                                                    ? applicationSampleModel.BundleIdentifier
                                                    : app.BundleIdentifier;
            applicationSampleModel.ApplicationUuid = ByteString.CopyFrom(app.ApplicationUuid.ToByteArray());
            // A null or unknown source type defaults to Public.
            applicationSampleModel.Type = Enum.TryParse<ApplicationType>(app.ApplicationSourceType, true, out var type)
                                            ? type
                                            : ApplicationType.Public;
            // Replaces any existing Management block, including the one set for the Sfd agent
            // names, with the managed app's deployment data.
            applicationSampleModel.Management = new DeviceApplicationManagement
            {
                DeploymentVersionUuid = Guid.TryParse(app.AppDeploymentVersionUuid, out Guid deploymentUuid) ? ByteString.CopyFrom(deploymentUuid.ToByteArray()) : ByteString.Empty,
                IsManaged = true,
                Status = Enum.TryParse(app.Status, ignoreCase: true, out ApplicationStatus status) ? status : ApplicationStatus.Unknown
            };

            if (app.P2PCacheStatistics != null)
            {
                applicationSampleModel.Management.P2PBranchCache = app.P2PCacheStatistics;
            }
        }
    }
}
