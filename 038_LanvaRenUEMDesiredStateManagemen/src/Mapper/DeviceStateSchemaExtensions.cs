/*
 * Converts a public-schema Device into the DSM DeviceStateEntity. Top-level fields are copied
 * first, and then one private builder per area adds a named segment to the entity's Segments map.
 * Most builders fill a typed object and pass it through GetDeviceSegmentEntity, which round-trips
 * it through the shared snake_case JSON serializer into a SafeNameValueMap. Enum values move
 * between the schema and DSM types by name, through ToString followed by ToEnum or
 * GetMatchingEnum. The default_attribute, system_information, workflow and software_update
 * segments are always added, while product_provisioning, profile and application are left out when
 * they have nothing to hold.
 */
using EvviNo.Hub.DeviceState;
using ManagedStatus = LanvaRen.UEM.DeviceSampling.Models.ManagedStatus;
using LanvaRen.UEM.DesiredStateManagement.Entity;
using LanvaRen.UEM.DesiredStateManagement.Entity.DeviceState;
using LanvaRen.UEM.DesiredStateManagement.Extensions;
using LanvaRen.UEM.DesiredStateManagement.Messaging.Contracts;
using LanvaRen.UEM.DesiredStateManagement.Messaging.Contracts.Onboarding;
using LanvaRen.UEM.DesiredStateManagement.Utilities;
using EnsureThat;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using LanvaRen.UEM.SchemaRegistry.V1.Uem;
using LanvaRen.UEM.SchemaRegistry.V1.DeviceNs;

using SupportedDeviceOwnership = LanvaRen.UEM.SchemaRegistry.V1.Uem.SupportedDeviceOwnership;
using SupportedEnrollmentManagedBy = LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.SupportedEnrollmentManagedBy;
using SupportedEnrollmentMode = LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.SupportedEnrollmentMode;
using TargetedSystemUpdate = LanvaRen.UEM.DesiredStateManagement.Entity.DeviceState.TargetedSystemUpdate;
using SnakeCaseNamingStrategy = Newtonsoft.Json.Serialization.SnakeCaseNamingStrategy;
using Application = LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.Application;
using OsUpdate = LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.OsUpdate;
using SupportedEnrollmentTarget = LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.SupportedEnrollmentTarget;

namespace LanvaRen.UEM.DesiredStateManagement.Mapper
{
    /// <summary>
    /// public schema device state based mappers
    /// </summary>
    public static class DeviceStateSchemaExtensions
    {
        /// <summary>
        /// Shared serializer for every segment built through GetDeviceSegmentEntity. Null
        /// properties are dropped, property names become snake_case, and enums are written as
        /// snake_case strings. The false argument to StringEnumConverter disallows integer enum
        /// values, so a segment's enum attributes appear only as names.
        /// </summary>
        internal static readonly JsonSerializer DefaultJsonSerializer = JsonSerializer.Create(new JsonSerializerSettings
        {
            NullValueHandling = NullValueHandling.Ignore,
            ContractResolver = new DefaultContractResolver()
            {
                NamingStrategy = new SnakeCaseNamingStrategy()
            },
            Converters =
            {
                new StringEnumConverter(new SnakeCaseNamingStrategy(), false)
            }
        });

        /// <summary>
        /// Presents device state entity in DSM
        /// </summary>
        /// <param name="device">public schema device state</param>
        /// <returns>device state entity</returns>
        public static DeviceStateEntity GetDsmDeviceStateEntity(this Device device)
        {
            // EnrollmentStatus is null when the device has no Enrollment. Otherwise the schema
            // status name is converted to the DSM EnrollmentStatus and back to a string, so the
            // name must exist in both enums. A missing EnrollmentUserUuid becomes Guid.Empty.
            // IsCompliant is true only for COMPLIANT, and every other status gives false. The
            // source Device is kept on the entity as the same reference.
            var deviceStateEntity = new DeviceStateEntity()
            {
                Uuid = device.Uuid,
                ReportedUdid = device.ReportedUdid,
                ChannelUuid = device.ChannelUuid,
                EnrollmentStatus = device.Enrollment?.Status.ToString().ToEnum<EnrollmentStatus>().ToString(),
                TenantUuid = device.TenantUuid,
                OrganizationGroupUuid = device.OrganizationGroupUuid,
                LastSeenAt = device.LastSeenAt,
                EnrollmentUserUuid = device.EnrollmentUserUuid ?? Guid.Empty,
                Type = device.Type.ToString(),
                Segments = new SafeNameValueMap<DeviceSegmentEntity>(),
                Device = device,
                CustomerUuid = device.CustomerUuid,
                IsCompliant = device.ComplianceStatus ==
                              SupportedDeviceComplianceStatus.COMPLIANT
            };

            // Populate Segments
            GetDefaultPropertiesFromDeviceState(device, deviceStateEntity);
            // Each builder writes under its own segment key ("default_attribute",
            // "system_information", "product_provisioning", "profile", "application", "workflow",
            // "software_update"), so the calls do not overwrite one another.
            // GetDefaultPropertiesFromDeviceState also sets the entity's top-level DeliveryStage.
            GetSystemInformationFromDeviceState(device, deviceStateEntity);
            GetProductsFromDeviceState(device, deviceStateEntity);
            GetProfilesFromDeviceState(device, deviceStateEntity);
            GetApplicationsFromDeviceState(device, deviceStateEntity);
            GetWorkflowsFromDeviceState(device, deviceStateEntity);
            GetSoftwareUpdatesFromDeviceState(device, deviceStateEntity);

            return deviceStateEntity;
        }

        private static void GetDefaultPropertiesFromDeviceState(Device device, DeviceStateEntity deviceStateEntity)
        {
            // The schema ownership value is mapped by name onto DeviceOwnershipType, and
            // OwnershipText stores the DSM name rather than the schema one.
            var deviceOwnership = device.Ownership.ToString().ToEnum<DeviceOwnershipType>();

            // Each OS version part is null when System or that part is missing. The serializer
            // ignores nulls, so missing parts are absent from the segment rather than stored as
            // null.
            var defaultAttribute = new DefaultProperties
            {
                OwnershipText = deviceOwnership.ToString(),
                OsVersion = new DeviceStateOsVersion
                {
                    MajorVersion = device.System?.OsVersionMajor?.ToString(),
                    MinorVersion = device.System?.OsVersionMinor?.ToString(),
                    BuildNumber = device.System?.OsVersionBuild?.ToString()
                },
                DeviceModelName = device.ModelName
            };

            // Enrollment-derived fields are set only when Enrollment exists. Without it they keep
            // their defaults, and IsSharedDevice and ModelFamilyName are also left unset because
            // they are assigned only inside this block.
            if (device.Enrollment != null)
            {
                defaultAttribute.DeviceManagedBy = device.Enrollment.ManagedBy.ToString().ToEnum<DeviceManagedBy>();
                defaultAttribute.EnrollmentCategory = device.Enrollment.Category.ToEnum<EnrollmentCategory>();
                defaultAttribute.DeviceEnrollmentType = device.Enrollment.Type;
                // Mode and Target use GetMatchingEnum rather than ToEnum, so these two fields go
                // through a different conversion helper than ManagedBy.
                defaultAttribute.AndroidWorkEnrollmentMode =
                    device.Enrollment.Mode.ToString().GetMatchingEnum<AndroidWorkEnrollmentMode>();
                defaultAttribute.DeviceModelName = device.ModelName;
                defaultAttribute.IsSharedDevice = device.IsSharedDevice;
                defaultAttribute.ModelFamilyName = device.ModelFamilyName;
                defaultAttribute.AndroidEnrollmentTarget =
                    device.Enrollment.Target.ToString().GetMatchingEnum<AndroidDeviceEnrollmentType>();
                // A missing EnrolledAt becomes DateTimeOffset.MinValue.DateTime, the smallest
                // DateTime value, instead of null.
                defaultAttribute.EnrollmentDate =
                    (device.Enrollment.EnrolledAt ?? DateTimeOffset.MinValue).DateTime;
            }

            // The same delivery stage string goes both into the default segment and onto the
            // entity itself, and it is null in both places when the device has none.
            defaultAttribute.DeliveryStage = device.DeliveryStage?.ToString();
            deviceStateEntity.DeliveryStage = device.DeliveryStage?.ToString();

            deviceStateEntity.Segments.Add("default_attribute",
                GetDeviceSegmentEntity(defaultAttribute));
        }

        private static void GetSystemInformationFromDeviceState(Device device, DeviceStateEntity deviceStateEntity)
        {
            // Capabilities are stored as a 64-byte bit set. A flag that is null or false leaves
            // its bit clear, so a device without System or Capability data keeps an all-clear
            // array in the segment.
            byte[] deviceCapabilities = new byte[64];
            if (device.System != null && device.System.Capability != null)
            {
                if (device.System.Capability.IsAppAtScaleSupported.GetValueOrDefault())
                {
                    deviceCapabilities.Set(DeviceCapabilityBit.IsAppAtScaleSupported);
                }

                if (device.System.Capability.IsProfileAtScaleSupported.GetValueOrDefault())
                {
                    deviceCapabilities.Set(DeviceCapabilityBit.IsProfileAtScaleSupported);
                }

                if (device.System.Capability.IsDeviceTrustSupported.GetValueOrDefault())
                {
                    deviceCapabilities.Set(DeviceCapabilityBit.IsDeviceTrustSupported);
                }

                if (device.System.Capability.IsOfflineDomainJoinEnhancementEnabled.GetValueOrDefault())
                {
                    deviceCapabilities.Set(DeviceCapabilityBit.IsOfflineDomainJoinEnhancementEnabled);
                }

                if (device.System.Capability.IsBaselineDeliveryViaDsmEnabled.GetValueOrDefault())
                {
                    deviceCapabilities.Set(DeviceCapabilityBit.IsBaselineDeliveryViaDsmEnabled);
                }

                if (device.System.Capability.IsTargetedSystemUpdateSupported.GetValueOrDefault())
                {
                    deviceCapabilities.Set(DeviceCapabilityBit.IsTargetedSystemUpdateSupported);
                }

                if (device.System.Capability.IsDeemConfigurationSupported.GetValueOrDefault())
                {
                    deviceCapabilities.Set(DeviceCapabilityBit.IsDeemConfigurationSupported);
                }

                if (device.System.Capability.IsCompliancePolicySupported.GetValueOrDefault())
                {
                    deviceCapabilities.Set(DeviceCapabilityBit.IsCompliancePolicySupported);
                }
            }

            // This segment is built directly as nested SafeNameValueMaps and does not go through
            // the JSON round trip. The byte array and the literal key names are stored exactly as
            // written. The processor architecture is stored as its integer value, or 0 when System
            // is missing. Onboarding status falls back to UNKNOWN when System or its status is
            // absent.
            var systemInformation = new DeviceSegmentEntity()
            {
                Attributes = new SafeNameValueMap<object>
                {
                    {
                        "processor", new SafeNameValueMap<object>()
                        {
                            {
                                "architecture",  device.System != null ? (int)device.System.ProcessorArchitecture : 0
                            }
                        }
                    },
                    {
                        "system", new SafeNameValueMap<object>()
                        {
                            {"capabilities", deviceCapabilities }
                        }
                    },
                    {
                        "onboarding", new SafeNameValueMap<object>
                        {
                            {
                                "status",  device.System != null && device.System.OnboardingStatus.HasValue ? device.System.OnboardingStatus.ToString() : OnboardingStatus.UNKNOWN.ToString()
                            }
                        }
                    }
                }
            };

            // The system_information segment is added on every call, even when the device reports
            // no System data.
            deviceStateEntity.Segments.Add("system_information", systemInformation);
        }

        private static void GetProductsFromDeviceState(Device device, DeviceStateEntity deviceStateEntity)
        {
            // No product_provisioning segment is added when Products is null or empty.
            if (device.Products == null || device.Products.Count == 0)
            {
                return;
            }

            var sourceCollection = new ProvisioningProductSegmentEntity();
            var productCompliances = new List<ProductComplianceEntity>();
            var provisioningProductJobEntities = new List<ProvisioningProductJobEntity>();

            // Every product yields one compliance entry, but only products with a Job yield a job
            // entry. For example, three products where only one has a job give three compliance
            // entries and one job.
            foreach (var productCompliance in device.Products)
            {
                // For ProductsCompliance
                var prodCompl = new ProductComplianceEntity()
                {
                    ProductUuid = productCompliance.Uuid,
                    ProductVersion = productCompliance.Version,
                    Status = productCompliance.ComplianceStatus == SupportedProductComplianceStatus.COMPLIANT ? "COMPLIANT" : "FAILED"
                };
                // The compliance status is "COMPLIANT" only for the COMPLIANT value, and every
                // other reported status is recorded as "FAILED".
                productCompliances.Add(prodCompl);

                // For Product Jobs
                var job = productCompliance.Job;
                if (job != null)
                {
                    // The job keeps its product's Uuid and Version so it can be matched to the
                    // compliance entry. The job status is converted by name into
                    // DevicePolicyJobStatus and stored as that name.
                    var provJob = new ProvisioningProductJobEntity()
                    {
                        Uuid = job.Uuid,
                        ProductUuid = productCompliance.Uuid,
                        ProductVersion = productCompliance.Version,
                        Log = job.ExecutionLogs,
                        Status = job.JobStatus.ToString().ToEnum<DevicePolicyJobStatus>().ToString(),
                        RetryCount = job.RetryCount,
                        IsForceReprocess = job.IsForceReprocessed
                    };

                    provisioningProductJobEntities.Add(provJob);
                }
            }

            // Populate common collections
            sourceCollection.Compliance = new ReadOnlyCollection<ProductComplianceEntity>(productCompliances);
            // Both lists are wrapped read-only before serialization, and either one may be empty.
            // With products but no jobs, Jobs is an empty collection.
            sourceCollection.Jobs = new ReadOnlyCollection<ProvisioningProductJobEntity>(provisioningProductJobEntities);

            deviceStateEntity.Segments.Add("product_provisioning",
                GetDeviceSegmentEntity(sourceCollection));
        }

        private static void GetProfilesFromDeviceState(Device device, DeviceStateEntity deviceStateEntity)
        {
            // No profile segment is added when Profiles is null or empty.
            if (device.Profiles == null || device.Profiles.Count == 0)
            {
                return;
            }

            var profileList = new ProfileList()
            {
                InstalledProfiles = new List<InstalledProfile>()
            };
            foreach (var profile in device.Profiles)
            {
                // The profile Uuid and Version are stored as strings. The delivery method passes
                // through MapDeliveryMethod, so a missing method stays null and the serializer
                // omits it.
                var installedProfile = new InstalledProfile()
                {
                    ProfileUuid = profile.Uuid.ToString(),
                    Version = profile.Version.ToString(),
                    Identifier = profile.Identifier,
                    IsProvisioningEnabled = profile.IsInstalledViaProvisioningProduct,
                    ManagementType = profile.ManagementType.ToString(),
                    IsManaged = profile.IsManaged,
                    Name = profile.Name,
                    Context = profile.Context,
                    IsSystemProfile = profile.IsSystemProfile,
                    IsOrphan = profile.IsOrphan,
                    DeliveryMethod = MapDeliveryMethod(profile.DeliveryMethod)
                };

                profileList.InstalledProfiles.Add(installedProfile);
            }

            deviceStateEntity.Segments.Add("profile", GetDeviceSegmentEntity(profileList));
        }

        private static void GetApplicationsFromDeviceState(Device device, DeviceStateEntity deviceStateEntity)
        {
            // All four lists start out empty and non-null, so the Count checks below and the later
            // appends never meet a null list.
            var appList = new ApplicationList()
            {
                InstalledApps = new List<DeviceApplication>(),
                ManagedApps = new List<ManagedApplication>(),
                ManagedMedia = new List<ManagedMedia>(),
                ApplicationDeploymentParameters = new List<InstalledDeploymentPolicy>()
            };

            // Populate device_state.applications.installed_apps
            var applications = device.Applications;
            // A null Applications collection is treated as empty, and books can still produce the
            // segment.
            foreach (var application in applications ?? Enumerable.Empty<Application>())
            {
                // A null IsInstalled counts as not installed.
                bool isAppInstalled = GetBooleanValue(application.IsInstalled);

                // Getting list of all installed application on device
                if (isAppInstalled)
                {
                    // Installed apps only: a missing ApplicationUuid becomes Guid.Empty, and a
                    // missing Version or VersionIdentifier leaves those fields null.
                    var deviceApp = new DeviceApplication()
                    {
                        BundleIdentifier = application.BundleIdentifier,
                        Version = application.Version?.ToString(),
                        DynamicSize = application.DynamicSizeKilobytes != null
                            ? (long?)application.DynamicSizeKilobytes
                            : null,
                        VersionCode = application.VersionCode != null
                            ? application.VersionCode
                            : null,
                        IsSystemApp = application.IsSystemApp,
                        IsProvisioningEnabled = GetBooleanValue(application.IsInstalledViaProvisioningProduct),
                        ApplicationType = application.Type.ToString(),
                        IsDeviceScope = GetBooleanValue(application.IsDeviceScope),
                        Source = application.SampleSource.ToString(),
                        ApplicationUuid = application.ApplicationUuid ?? Guid.Empty,
                        BuildVersion = application.VersionIdentifier?.ToString(),
                        IsInstalled = isAppInstalled,
                        Name = application.ReportedName,
                    };
                    appList.InstalledApps.Add(deviceApp);
                }

                // Populate device_state.applications.managed_apps
                if (application.Management != null)
                {
                    // Managed handling is separate from the installed check, so an installed
                    // managed app appears in both InstalledApps and ManagedApps.
                    UpdateApplicationListForManaged(appList, application, isAppInstalled);
                }
            }

            // Books are appended before the emptiness check, so a device with only books still
            // gets an application segment.
            GetBooksFromDeviceState(device, appList);

            // Populating application segments only if it has any value.
            if (appList.InstalledApps.Count > 0 || appList.ManagedApps.Count > 0 || appList.ManagedMedia.Count > 0)
            {
                deviceStateEntity.Segments.Add("application", GetDeviceSegmentEntity(appList));
            }
        }

        private static void UpdateApplicationListForManaged(ApplicationList appList,
            LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.Application application, bool isApplicationInstalled)
        {
            // The schema management status is converted by name into ManagedStatus, which
            // ManagedStatusHelper then checks for failed installation.
            var managementStatus = application.Management.Status.ToString()
                .ToEnum<ManagedStatus>();

            // This branch runs only for apps that are not installed. The caller adds installed
            // apps itself, so no app is added to InstalledApps twice.
            if (!isApplicationInstalled && ManagedStatusHelper.IsInstallationFailed(managementStatus))
            {
                // If application uninstalled and failed to install with failed status, add app details to default list
                // This is required as we expect that apps with failed status to be available in device state after the app is uninstalled.
                var installApp = new DeviceApplication()
                {
                    BundleIdentifier = application.BundleIdentifier,
                    Version = application.Version?.ToString(),
                    DynamicSize = application.DynamicSizeKilobytes != null
                        ? (long?)application.DynamicSizeKilobytes
                        : null,
                    VersionCode = application.VersionCode != null
                        ? application.VersionCode
                        : null,
                    IsSystemApp = application.IsSystemApp,
                    IsProvisioningEnabled = GetBooleanValue(application.IsInstalledViaProvisioningProduct),
                    ApplicationType = application.Type.ToString(),
                    IsDeviceScope = GetBooleanValue(application.IsDeviceScope),
                    Source = application.SampleSource.ToString(),
                    ApplicationUuid = application.ApplicationUuid ?? Guid.Empty,
                    BuildVersion = application.VersionIdentifier?.ToString(),
                    IsInstalled = false,
                    Name = application.ReportedName
                };

                appList.InstalledApps.Add(installApp);
            }

            // A missing DeploymentVersionUuid becomes the string form of Guid.Empty because of
            // GetValueOrDefault, so this field is never null.
            var managedApp = new ManagedApplication()
            {
                BundleIdentifier = application.BundleIdentifier,
                Status = application.Management.Status.ToString()
                    .ToEnum<ManagedStatus>(),
                AppDeploymentVersionUUID = application.Management.DeploymentVersionUuid.GetValueOrDefault().ToString(),
                BuildVersion = application.VersionIdentifier?.ToString(),
                Version = application.Version?.ToString(),
                IsDeviceScope = GetBooleanValue(application.IsDeviceScope),
                IsSystemApp = application.IsSystemApp
            };
            // Every app that has Management data gets one managed entry, whatever its installation
            // or failure state.
            appList.ManagedApps.Add(managedApp);

            // Deployment parameters are recorded after the managed entry. When their identifiers
            // are missing, only the managed entry remains.
            PopulateAdpForApplication(appList, application);
        }

        /// <summary>
        /// Copies each book into ManagedMedia on the shared ApplicationList, which the caller later
        /// uses to decide whether the application segment exists.
        /// </summary>
        private static void GetBooksFromDeviceState(Device device, ApplicationList appList)
        {
            // If there are no books, return silently.
            if (device.Books == null)
            {
                // A null Books collection adds nothing, and an empty one simply runs zero
                // iterations.
                return;
            }

            foreach (LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.Book book in device.Books)
            {
                // Book fields are copied one-to-one, with StoreId stored as ItunesStoreId.
                var managedApp = new ManagedMedia()
                {
                    PersistentIdentifier = book.PersistentIdentifier,
                    Uuid = book.Uuid,
                    ItunesStoreId = book.StoreId,
                    Name = book.Name,
                    Type = book.Type,
                    FileType = book.FileType,
                    Status = book.Status
                };

                appList.ManagedMedia.Add(managedApp);
            }
        }

        private static void PopulateAdpForApplication(ApplicationList appList,
            LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.Application application)
        {
            // Both the application UUID and the deployment version UUID are needed, since they
            // become the parent resource and the version key. If either is null, the app gets no
            // deployment parameters entry.
            if (application.ApplicationUuid != null && application.Management.DeploymentVersionUuid != null)
            {
                var param = new InstalledDeploymentPolicy()
                {
                    AppDeploymentVersionUUID = application.Management.DeploymentVersionUuid.Value.ToString(),
                    DeploymentParameters = application.Management.ApplicationDeploymentParameters,
                    ParentResourceUuid = application.ApplicationUuid.Value
                };

                appList.ApplicationDeploymentParameters.Add(param);
            }
        }

        /// <summary>
        /// Unlike products and profiles, the workflow segment is always added, with an empty
        /// Workflows list when the device reports none.
        /// </summary>
        private static void GetWorkflowsFromDeviceState(Device device, DeviceStateEntity deviceStateEntity)
        {
            var workflowSegmentEntity = new WorkflowSegmentEntity()
            {
                Workflows = new List<WorkflowStatus>()
            };

            // If there are no workflows, add the empty segment and return.
            if (device.Workflows == null || device.Workflows.Count == 0)
            {
                deviceStateEntity.Segments.Add("workflow",
                    GetDeviceSegmentEntity(workflowSegmentEntity));
                return;
            }

            foreach (var deviceWorkflow in device.Workflows)
            {
                // The workflow status is converted by name into WorkflowDeviceStatus, and the
                // last-modified time is converted to a UTC DateTime.
                var wfStatus = new WorkflowStatus()
                {
                    Uuid = deviceWorkflow.Uuid,
                    Version = deviceWorkflow.Version,
                    Status = deviceWorkflow.Status.ToString().ToEnum<WorkflowDeviceStatus>(),
                    LastModifiedOn = deviceWorkflow.LastModifiedAt.UtcDateTime,
                    Name = deviceWorkflow.Name
                };

                workflowSegmentEntity.Workflows.Add(wfStatus);
            }

            deviceStateEntity.Segments.Add("workflow",
                GetDeviceSegmentEntity(workflowSegmentEntity));
        }

        /// <summary>
        /// The software_update segment is always added, even when both update lists are empty.
        /// </summary>
        private static void GetSoftwareUpdatesFromDeviceState(Device deviceState, DeviceStateEntity deviceStateEntity)
        {
            var segmentObject = new SoftwareUpdateSegmentEntity()
            {
                ScheduleOsUpdates = new List<ScheduleOsUpdate>(),
                TargetedSystemUpdates = new List<TargetedSystemUpdate>()
            };

            var osUpdates = deviceState.OsUpdates;

            // A null OsUpdates collection is treated as empty.
            foreach (var osUpdate in osUpdates ?? Enumerable.Empty<OsUpdate>())
            {
                // Only Android updates whose identifier parses as a non-empty GUID are kept. An
                // identifier such as "abc" fails TryParse, and an all-zero GUID fails the
                // Guid.Empty test, so both are skipped.
                if (osUpdate.Android != null &&
                    Guid.TryParse(osUpdate.Android.UpdateIdentifier, out var updateIdentifier) &&
                    updateIdentifier != Guid.Empty)
                {
                    var scheduleUpdate = new ScheduleOsUpdate
                    {
                        UpdateIdentifier = updateIdentifier,
                        Version = osUpdate.Version
                    };
                    segmentObject.ScheduleOsUpdates.Add(scheduleUpdate);
                }
            }

            // The helper returns an empty list when the device has no targeted updates, so nothing
            // is appended in that case.
            var targetedSystemUpdates = GetTargetedSystemUpdatesFromDevice(deviceState);
            if (targetedSystemUpdates?.Count > 0)
            {
                segmentObject.TargetedSystemUpdates.AddRange(targetedSystemUpdates);
            }

            deviceStateEntity.Segments.Add("software_update",
                GetDeviceSegmentEntity(segmentObject));
        }

        /// <summary>
        /// Converts each schema targeted update into the DSM TargetedSystemUpdate entity and
        /// returns a new list, which is empty when the source is null or empty.
        /// </summary>
        private static List<TargetedSystemUpdate> GetTargetedSystemUpdatesFromDevice(Device device)
        {
            List<TargetedSystemUpdate> targetedSystemUpdates = new List<TargetedSystemUpdate>();
            if (device.TargetedSystemUpdates == null || device.TargetedSystemUpdates.Count == 0)
            {
                return targetedSystemUpdates;
            }

            foreach (var targetedSystemUpdate in device.TargetedSystemUpdates)
            {
                // The Windows-specific fields are null when the update has no Windows part.
                // ReportedAt is always converted to a UTC DateTime, while InstalledAt and
                // DownloadedAt stay null when missing.
                TargetedSystemUpdate tsu = new TargetedSystemUpdate
                {
                    Uuid = targetedSystemUpdate.Uuid,
                    ExternalUpdateUuid = targetedSystemUpdate.Windows?.ExternalUpdateUuid,
                    DeploymentVersionUuid = targetedSystemUpdate.DeploymentVersionUuid,
                    ReportedAt = targetedSystemUpdate.ReportedAt.UtcDateTime,
                    InstalledAt = targetedSystemUpdate.InstalledAt?.UtcDateTime,
                    DownloadedAt = targetedSystemUpdate.DownloadedAt?.UtcDateTime,
                    FailureCount = targetedSystemUpdate.FailureCount,
                    RevisionNumber = targetedSystemUpdate.Windows?.RevisionNumber,
                    Status = targetedSystemUpdate. Windows?.Status,
                    StatusDetail = targetedSystemUpdate.Windows?.StatusDetail,
                    ArticleId = targetedSystemUpdate.Windows?.ArticleId
                };

                targetedSystemUpdates.Add(tsu);
            }

            return targetedSystemUpdates;
        }

        /// <summary>
        /// Turns any segment object into a DeviceSegmentEntity by serializing it to a JToken and
        /// reading it back as a SafeNameValueMap with DefaultJsonSerializer. The resulting
        /// attribute names are snake_case, null properties are absent, and enums are strings.
        /// </summary>
        private static DeviceSegmentEntity GetDeviceSegmentEntity(object segmentObject)
        {
            // A null segment object fails this check with an exception from EnsureThat instead of
            // producing an empty segment.
            Ensure.That(segmentObject, nameof(segmentObject)).IsNotNull();

            return new DeviceSegmentEntity
            {
                Attributes = JToken.FromObject(segmentObject, DefaultJsonSerializer)
                    .ToObject<SafeNameValueMap<object>>(DefaultJsonSerializer)
            };
        }

        private static bool GetBooleanValue(bool? nullableBool)
        {
            // Null is treated as false, so only an explicit true gives true.
            return (nullableBool != null && (bool)nullableBool);
        }
        /// <summary>
        /// Maps the schema delivery method to the DSM ResourceDeliveryMethod by enum name. Null
        /// stays null, so a profile without a delivery method gets none.
        /// </summary>
        private static ResourceDeliveryMethod? MapDeliveryMethod(SupportedResourceDeliveryMethod? publicSchemaDeliveryMethod)
        {
            if (publicSchemaDeliveryMethod == null)
            {
                return null;
            }

            return publicSchemaDeliveryMethod.Value.ToString().ToEnum<ResourceDeliveryMethod>();
        }
    }
}
