/*
 * Builds one state record for the local device, filling only the segments the caller names.
 * GetManyDevicesAsync checks its input, reads the agent behaviour type to decide whether reads are
 * limited to hub-targeted resources, and seeds the record with a default_attribute segment from
 * the device details. It then asks the matching provider for each requested segment and adds the
 * result under that segment's key. Installed applications are merged with the managed-app list,
 * and sensor values are turned into typed values by the parser delegates the constructor
 * registers. Segments are built in a fixed sequence, whatever order the caller gives.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AgentHandler.TargetedSystemUpdateSample.Extensions;
using LanvaRen.UEM.DesiredStateManagement.Messaging.Contracts.Onboarding;
using LanvaRen.UEM.TimeWindow.Entities;
using LanvaRen.UEM.TimeWindow.Services;
using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.Agent.Entity.Interrogator.CustomQuery;
using VELVEREN.Win32.Agent.Entity.Profiles;
using VELVEREN.Win32.Agent.Entity.TargetedSystemUpdate;
using VELVEREN.Win32.BaselineGPO.Interface;
using VELVEREN.Win32.Unified.Handlers;
using VELVEREN.Win32.Unified.Profiles;
using VELVEREN.Win32.Utilities.TSU;
using Core.Model;
using Core.Model.Baseline;
using Core.Provider;
using Core.Provider.Onboarding;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.Device.Management.Models;
using EvviNo.Hub.DeviceManagementResources.Apps;
using EvviNo.Hub.DeviceManagementResources.TargetedSystemUpdates;
using EvviNo.Hub.Win32Agent.Common.FuncResult;
using EvviNo.Hub.Win32Agent.Common.Util;
using EvviNo.Hub.Win32Agent.Workflow.Entities;
using AppsHub = EvviNo.Hub.DeviceManagementResources.Apps;
using EvviNo.Hub.DeviceManagementResources.DeviceDetails;

namespace EvviNo.Hub.DeviceState
{
    /// <summary>
    /// Assembles a device state record from local providers rather than a remote store, so it
    /// answers for exactly one device per call.
    /// </summary>
    public class ReadDeviceStateProvider : IReadDeviceStateProvider
    {
        private readonly AppsHub.IManagedApplicationProvider managedApplicationProvider;
        private readonly IApplicationDataProvider applicationDataProvider;
        private readonly IDeviceDetailsProvider deviceDetailsProvider;
        private readonly ICustomQueryProvider deviceSensorProvider;
        private readonly IWorkflowStatusProvider workflowStatusProvider;
        private readonly ITimeWindowService timeWindowService;
        /// <summary>
        /// Maps a sensor data type name to a parser that turns the raw string into a typed value.
        /// Data types other than these three and "string" have no entry, so lookup throws and
        /// GetSensorsAsync drops that sensor.
        /// </summary>
        private readonly IReadOnlyDictionary<string, Func<string, object>> getParsedSensorValue;
        private readonly ILogger<ReadDeviceStateProvider> logger;
        private readonly IProfileStatusReader profileStatusReader;
        private readonly ITargetedSystemUpdateProvider targetedSystemUpdateProvider;
        private readonly ITargetedSystemUpdateUtility targetedSystemUpdateUtility;
        private readonly IOnboardingDetailProvider onboardingStatusProvider;
        private readonly IBaselineStatusService baselineStatusService;
        private readonly IUnifiedHandler unifiedHandler;

        /// <summary>
        /// The only segment names GetManyDevicesAsync accepts. Contains here uses ordinal,
        /// case-sensitive string equality, so "Sensor" is rejected while "sensor" is accepted.
        /// </summary>
        private readonly IReadOnlyCollection<string> supportedDeviceSegmentNames = new List<string>
        {
            "application",
            "sensor",
            "workflow",
            "time_window",
            "profile",
            "software_update",
            "system_information",
            "baseline"
        };

        public ReadDeviceStateProvider(
            IManagedApplicationProvider managedApplicationProvider,
            IApplicationDataProvider applicationDataProvider,
            IDeviceDetailsProvider deviceDetailsProvider,
            ICustomQueryProvider deviceSensorProvider,
            IWorkflowStatusProvider workflowStatusProvider,
            ILogger<ReadDeviceStateProvider> logger,
            ITimeWindowService timeWindowService,
            IProfileStatusReader profileStatusReader,
            IOnboardingDetailProvider onboardingStatusProvider,
            ITargetedSystemUpdateProvider targetedSystemUpdateProvider,
            ITargetedSystemUpdateUtility targetedSystemUpdateUtility,
            IBaselineStatusService baselineStatusService,
            IUnifiedHandler unifiedHandler)
        {
            this.managedApplicationProvider = managedApplicationProvider;
            this.applicationDataProvider = applicationDataProvider;
            this.deviceDetailsProvider = deviceDetailsProvider;
            this.deviceSensorProvider = deviceSensorProvider;
            this.workflowStatusProvider = workflowStatusProvider;
            this.timeWindowService = timeWindowService;
            this.profileStatusReader = profileStatusReader;
            this.logger = logger;
            this.targetedSystemUpdateProvider = targetedSystemUpdateProvider;
            this.targetedSystemUpdateUtility = targetedSystemUpdateUtility;
            this.onboardingStatusProvider = onboardingStatusProvider;
            // The case-insensitive comparer lets "Integer", "INTEGER" and "integer" all reach
            // GetParsedIntegerValue.
            getParsedSensorValue = new Dictionary<string, Func<string, object>>(StringComparer.OrdinalIgnoreCase)
            {
                { "integer", GetParsedIntegerValue },
                { "boolean", GetParsedBooleanValue },
                { "datetime", GetEpochDateTimeValue }
            };
            this.baselineStatusService = baselineStatusService;
            this.unifiedHandler = unifiedHandler;
        }

        /// <summary>
        /// Takes a list of device uuids for interface compatibility, but it needs exactly one and
        /// returns a one-element list. loadOnlyDeviceContext is passed to the application, sensor
        /// and profile reads, which limits them to device scope.
        /// </summary>
        public async Task<IReadOnlyList<DeviceStateEntity>> GetManyDevicesAsync(IReadOnlyList<Guid> deviceUuids, DeviceSettings deviceSettings, bool loadOnlyDeviceContext = false, params string[] segmentNames)
        {
            Enforce.NotNullOrEmpty(deviceUuids, nameof(deviceUuids));
            Enforce.NotNullOrEmpty(segmentNames, nameof(segmentNames));
            Enforce.NotNull(deviceSettings, nameof(deviceSettings));

            // Together with the non-empty check above, this leaves exactly one uuid, which is read
            // as deviceUuids[0] below.
            if (deviceUuids.Count() > 1)
                throw new ArgumentException("More than one deviceuuid is not allowed at the client device state provider.");

            // Every name is checked before any provider is called, so one unsupported name fails
            // the whole call. The message lists all requested names, not just the bad one.
            foreach (var deviceSegmentName in segmentNames)
            {
                if (!supportedDeviceSegmentNames.Contains(deviceSegmentName))
                {
                    throw new ArgumentException("Segment names are not supported : " + string.Join(",", segmentNames));
                }
            }

            logger.LogDebug("SegmentNames: {segmentNames}", string.Join(",", segmentNames));
            
            var behaviourType = await unifiedHandler.GetAgentBehaviourTypeAsync().ConfigureAwait(false);
            // In single-mode MDM-only behaviour, the application and profile reads are limited to
            // hub-targeted resources.
            var loadOnlyHubTargetedResources = behaviourType == AgentBehaviourType.SINGLE_MODE_MDM_ONLY;

            var deviceInfo = deviceDetailsProvider.GetDeviceInformation();
            // The parse result is ignored: a missing or malformed UserUuid leaves userUuid as
            // Guid.Empty rather than failing the call.
            Guid.TryParse(deviceSettings.UserUuid, out var userUuid);
            var deviceStateEntity = new DeviceStateEntity
            {
                Uuid = deviceUuids[0],
                Type = "WIN_RT",
                TenantUuid = Common.Constants.TenantUuid,
                EnrollmentUserUuid = userUuid,
                Segments = new SafeNameValueMap<DeviceSegmentEntity>()
                {
                    {
                        "default_attribute",
                        new DeviceSegmentEntity
                        {
                            Attributes = new SafeNameValueMap<object>(deviceInfo)
                        }
                    }
                }
            };

            // Each segment check uses Contains, so a name listed twice still builds its segment
            // once and never adds a duplicate key.
            if (segmentNames.Contains("application"))
            {
                var managedAppsResult = await GetManagedAppsAsync(deviceSettings.UserSid, loadOnlyDeviceContext, loadOnlyHubTargetedResources).ConfigureAwait(false);
                var managedApps = new List<SafeNameValueMap<object>>();
                if (managedAppsResult.IsSuccess)
                {
                    // Keeps one managed app per bundle id, the one with the highest parsable
                    // version. An unparsable version counts as 0.0: "5" or "beta" loses to "1.2",
                    // because Version.TryParse needs at least major.minor. Because
                    // OrderByDescending is stable, the first app in source order wins a tie.
                    foreach (var app in managedAppsResult.Value.Where(app => !string.IsNullOrWhiteSpace(app.BundleIdentifier))
                                 .GroupBy(app => app.BundleIdentifier)
                                 .Select(app => app.OrderByDescending(@as => Version.TryParse(@as.Version, out var version) ? version : new Version(0, 0)).First()))
                    {
                        // A null or empty app name is sent as an empty string. Every other field
                        // is copied unchanged.
                        managedApps.Add(new SafeNameValueMap<object>
                        {
                            { "bundle_identifier", app.BundleIdentifier },
                            { "status", app.Status },
                            { "app_deployment_version_uuid", app.AppDeploymentVersionUuid },
                            { "is_device_scope", app.IsDeviceScope },
                            { "build_version", app.BuildVersion },
                            { "application_source_type", app.ApplicationSourceType },
                            { "version", app.Version },
                            { "name", string.IsNullOrEmpty(app.Name) ? string.Empty : app.Name }
                        });
                    }
                }

                // Installed apps with a blank bundle id are removed, because the merge and
                // grouping below key on that id. The result is a List because the merge edits and
                // appends to it.
                var apps = (await applicationDataProvider.GetApplicationsAsync(deviceSettings.UserSid, loadOnlyDeviceContext, false, false, false, loadOnlyHubTargetedResources, false).ConfigureAwait(false)).Where(app => !string.IsNullOrWhiteSpace(app.BundleIdentifier)).ToList();

                logger.LogDebug("Applications count: {count}", apps.Count);

                // When the managed read fails, the installed apps are sent without enrichment and
                // managed_apps stays an empty list.
                if (!managedAppsResult.IsSuccess || managedAppsResult.Value == null)
                {
                    logger.LogWarning("Failed to retrieve managed apps; skipping app list enrichment.");
                }
                else
                {
                    foreach (var managedApp in managedAppsResult.Value)
                    {
                        // Matches an installed app whose bundle id equals the managed ProductCode
                        // and whose version string is exactly equal. Only the first match is
                        // rewritten, so a second installed entry with the same code and version
                        // keeps its own values.
                        var matchingApp = apps.FirstOrDefault(app => app.BundleIdentifier == managedApp.ProductCode && app.Version == managedApp.Version);
                        if (matchingApp != null)
                        {
                            // Replacing the bundle id with the managed one means the grouping
                            // below can fold this entry together with other entries carrying that
                            // managed bundle id.
                            matchingApp.BundleIdentifier = managedApp.BundleIdentifier;
                            matchingApp.ApplicationSourceType = managedApp.ApplicationSourceType;
                            matchingApp.Source = managedApp.Source;
                            matchingApp.ApplicationUuid = managedApp.ApplicationUuid;
                        }
                        else if (!string.IsNullOrEmpty(managedApp.BundleIdentifier))
                        {
                            apps.Add(new ApplicationData
                            {
                                Version = managedApp.Version,
                                Source = managedApp.Source,
                                Name = (managedApp.Name?.ToLowerInvariant()) ?? string.Empty,
                                BundleIdentifier = managedApp.BundleIdentifier,
                                IsDeviceScope = managedApp.IsDeviceScope,
                                ApplicationSourceType = managedApp.ApplicationSourceType,
                                ApplicationUuid = managedApp.ApplicationUuid,
                                IsInstalled = true
                            });
                        }
                    }
                }
                // The apps value is a deferred query over the apps list. It groups by bundle id
                // and keeps the highest version, with the same 0.0 rule as managed_apps, and is
                // evaluated whenever a consumer enumerates it.
                deviceStateEntity.Segments.Add("application", new DeviceSegmentEntity
                {
                    Attributes = new SafeNameValueMap<object>
                    {
                        {
                            // Duplicate bundle ids are dropped, keeping the entry with the newest Version
                            "apps", apps.GroupBy(app => app.BundleIdentifier).Select(app => app.OrderByDescending(@as => Version.TryParse(@as.Version, out var version) ? version : new Version(0, 0)).First())
                        },
                        { "managed_apps", managedApps }
                    }
                });
            }

            // Unlike the other segments, the sensor segment is added only when the provider
            // returns at least one sensor.
            if (segmentNames.Contains("sensor"))
                await GetSensorsAsync(deviceStateEntity, deviceSettings.UserSid, loadOnlyDeviceContext).ConfigureAwait(false);

            if (segmentNames.Contains("workflow"))
            {
                logger.LogDebug("Retrieving workflows.");
                var workflows = await GetWorkflowsAsync().ConfigureAwait(false);
                deviceStateEntity.Segments.Add("workflow", new DeviceSegmentEntity
                {
                    Attributes = new SafeNameValueMap<object>
                    {
                        { "workflows", workflows }
                    }
                });
            }

            if (segmentNames.Contains("time_window"))
            {
                logger.LogDebug("Retrieving time windows.");
                // Every time window is reported with the same status, since this path only lists
                // what the device holds.
                var timeWindows = await GetTimeWindows().ConfigureAwait(false);
                deviceStateEntity.Segments.Add("time_window", new DeviceSegmentEntity
                {
                    Attributes = new SafeNameValueMap<object>
                    {
                        { "time_windows", timeWindows }
                    }
                });
            }

            if (segmentNames.Contains("profile"))
            {
                logger.LogDebug("Retrieving profiles.");
                // Profiles honour the same device-only and hub-targeted limits as the application
                // read.
                var profiles = await profileStatusReader.GetProfilesAsync(deviceSettings.UserSid, loadOnlyDeviceContext, loadOnlyHubTargetedResources).ConfigureAwait(false);
                deviceStateEntity.Segments.Add("profile", new DeviceSegmentEntity
                {
                    Attributes = new SafeNameValueMap<object>
                    {
                        { "profiles", profiles }
                    }
                });
            }

            // The software_update segment is always added when requested. Its attributes stay
            // empty unless targeted system updates are enabled.
            if (segmentNames.Contains("software_update"))
            {
                logger.LogDebug("Retrieving software updates.");
                var segmentAttributes = new SafeNameValueMap<object>();
                
                 if (await targetedSystemUpdateUtility.IsTargetedSystemUpdateEnabledAsync().ConfigureAwait(false))
                {
                   var targetedSystemUpdateData =  await this.GetTargetedSystemUpdatesAsync().ConfigureAwait(false);
                   segmentAttributes.Add("targeted_system_updates", targetedSystemUpdateData);
                }

                deviceStateEntity.Segments.Add("software_update", new DeviceSegmentEntity
                {
                    Attributes = segmentAttributes
                });
            }

            if (segmentNames.Contains("system_information"))
            {
                logger.LogDebug("Retrieving system information.");
                var systemInformationSegment = new DeviceSegmentEntity
                {
                    Attributes = new SafeNameValueMap<object>()
                };

                // When there is no onboarding detail, the system_information segment is still
                // added, with no attributes.
                OnboardingDetail onboardingDetail = onboardingStatusProvider.GetOnboardingDetail();
                if (onboardingDetail != null)
                {
                    // The resources projection is materialized with ToList, so the map holds a
                    // fixed list of resource dictionaries rather than a query.
                    systemInformationSegment.Attributes.Add("onboarding", new Dictionary<string, object>
                    {
                        {"status", onboardingDetail.Status.ToString()},
                        {"started_at", onboardingDetail.StartedAt},
                        {"updated_at", onboardingDetail.UpdatedAt},
                        {"resources", onboardingDetail.Resources.Select(resource => new Dictionary<string, object>
                        {
                            {"type", resource.Type},
                            {"uuid", resource.Uuid},
                            {"name", resource.Name},
                            {"version", resource.Version},
                            {"status", resource.Status}
                        }).ToList()}
                    });
                }

                deviceStateEntity.Segments.Add("system_information", systemInformationSegment);
            }

            if (segmentNames.Contains("baseline"))
            {
                logger.LogDebug("Retrieving baseline from litedb to populate device state entity.");
                // A null result becomes an empty list, so consumers always find a baselines
                // collection.
                var baselineEntities = await baselineStatusService.GetBaselineDeviceStateEntityAsync().ConfigureAwait(false);
                deviceStateEntity.Segments.Add("baseline", new DeviceSegmentEntity
                {
                    Attributes = new SafeNameValueMap<object>
                    {
                        { "baselines", baselineEntities ?? new List<BaselineEntity>() }
                    }
                });
            }

            return new List<DeviceStateEntity> {deviceStateEntity};
        }

        /// <summary>
        /// Only Item1 of the provider's result is used. Each sensor is parsed in its own try block,
        /// so one bad value drops only that sensor and the rest are still reported.
        /// </summary>
        private async Task GetSensorsAsync(DeviceStateEntity deviceStateEntity, string userSid, bool loadDeviceContextSensors = false)
        {
            var sensorAttributes = (await deviceSensorProvider.GetAllForFullSampleAsync(userSid, loadDeviceContextSensors).ConfigureAwait(false)).Item1;
            var customSensorEntity = new List<IDeviceStateSensorEntity>();

            if (sensorAttributes.Count > 0)
            {
                foreach (var sensorAttribute in sensorAttributes)
                {
                    try
                    {
                        // Any casing of "string" keeps the raw value as it is. Every other data
                        // type is routed to a parser from getParsedSensorValue.
                        var isSensorValueMappedToCorrectDataType = !sensorAttribute.DataType.Equals("string", StringComparison.OrdinalIgnoreCase);// Default sensor type is always string.
                        object sensorValue = sensorAttribute.Value;
                        if (isSensorValueMappedToCorrectDataType)
                        {
                            // A data type with no parser throws KeyNotFoundException, and a bad
                            // value throws from the parser; for example DataType "boolean" with
                            // Value "yes" throws FormatException. Both are caught below.
                            sensorValue = getParsedSensorValue[sensorAttribute.DataType](sensorAttribute.Value);
                        }
                        customSensorEntity.Add(new DeviceStateSensorEntity<object>()
                        {
                            Name = sensorAttribute.Name,
                            Value = sensorValue,
                        });
                    }
                    catch (Exception ex)
                    {
                        logger.LogError(ex, "Parsing of value failed for sensor {Name} with DataType : {DataType} and Value : {Value}. Not adding this to the list", sensorAttribute.Name, sensorAttribute.DataType, sensorAttribute.Value);
                    }
                }
                deviceStateEntity.Segments.Add(
                    "sensor",
                    new DeviceSegmentEntity
                    {
                        Attributes = new SafeNameValueMap<object>
                            {
                                { "sensors", customSensorEntity }
                            }
                    });
            }
        }

        /// <summary>
        /// Copies each stored workflow status into the outgoing shape, taking the uuid and name
        /// from the stored workflow fields. An empty store gives an empty list.
        /// </summary>
        private async Task<List<WorkflowStatus>> GetWorkflowsAsync()
        {
            var workflows = new List<WorkflowStatus>();
            foreach (var workflow in await this.workflowStatusProvider.GetAllWorkflowStatusAsync().ConfigureAwait(false))
            {
                workflows.Add(new WorkflowStatus()
                {
                    Uuid = workflow.WorkflowUuid,
                    Version = workflow.Version,
                    Status = workflow.Status,
                    LastModifiedOn = workflow.LastModifiedOn,
                    Name = workflow.WorkflowName
                });
            }

            return workflows;
        }

        /// <summary>
        /// Converts each stored time window, turning its uuid into a string. The status is always
        /// ActionNotApplicable.
        /// </summary>
        private async Task<List<TimeWindowStatus>> GetTimeWindows()
        {
            var timeWindows = new List<TimeWindowStatus>();
            foreach (var timeWindow in await this.timeWindowService.GetAllAsync().ConfigureAwait(false))
            {
                timeWindows.Add(new TimeWindowStatus()
                {
                    Uuid = timeWindow.TimeWindowUuid.ToString(),
                    Version = timeWindow.Version,
                    Status = TimeWindowDeviceStatus.ActionNotApplicable.ToString(),
                    LastUpdatedOn = timeWindow.LastUpdatedOn,
                    Name = timeWindow.Name
                });
            }

            return timeWindows;
        }

        /// <summary>
        /// Any exception while reading or mapping is logged and turned into an empty list, so the
        /// software_update segment is still built.
        /// </summary>
        private async Task<List<TargetedSystemUpdateEntity>> GetTargetedSystemUpdatesAsync()
        {
            try
            {
                var targetedSystemUpdateData = await this.targetedSystemUpdateProvider.GetTargetedSystemUpdatesAsync().ConfigureAwait(false);

                // Null and empty provider results both give an empty list without entering the
                // mapping loop.
                if (targetedSystemUpdateData == null || !targetedSystemUpdateData.Any())
                {
                    logger.LogDebug("No targeted system updates retrieved from provider");
                    return new List<TargetedSystemUpdateEntity>();
                }

                var entities = new List<TargetedSystemUpdateEntity>();
                foreach (var update in targetedSystemUpdateData)
                {
                    string validationError = null;
                    // Invalid updates are skipped one at a time, so a single bad entry does not
                    // hide the valid ones.
                    if (!update.TryValidateUpdateData(out validationError))
                    {
                        logger.LogWarning("Skipping invalid targeted update while getting local state. {ValidationError}. UpdateData: {@UpdateData}", validationError, update);
                        continue;
                    }

                    entities.Add(update.MapToUpdateEntity());
                }
                
                return entities;
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error transforming targeted system updates");
                return new List<TargetedSystemUpdateEntity>();
            }
        }

        /// <summary>
        /// Copies the provider's apps into a new list and wraps it as success. On failure it
        /// returns a failed result carrying an empty list, so the caller must check IsSuccess
        /// before trusting Value.
        /// </summary>
        private async Task<Result<List<ManagedApp>>> GetManagedAppsAsync(
            string userSid,
            bool loadOnlyDeviceApps = false,
            bool loadOnlyHubTargetedResources = false)
        {
            var managedApps = new List<ManagedApp>();

            var managedAppsResult = await managedApplicationProvider.GetAppsAsync(userSid, loadOnlyDeviceApps, false, loadOnlyHubTargetedResources).ConfigureAwait(false);
            if (managedAppsResult.IsSuccess)
            {
                managedApps.AddRange(managedAppsResult.Value);
                return Result.Ok(managedApps);
            }

            return Result.Fail(managedApps);
        }

        /// <summary>
        /// Uses Int32.Parse with the current culture. A value outside the int range, such as
        /// "3000000000", throws OverflowException, and that sensor is dropped.
        /// </summary>
        private object GetParsedIntegerValue(string value)
        {
            return Int32.Parse(value);
        }

        private object GetParsedBooleanValue(string value)
        {
            // Accepts "true" or "false" in any casing, with surrounding whitespace; "1" or "yes"
            // throws FormatException.
            return Boolean.Parse(value);
        }

        /// <summary>
        /// Returns Unix epoch milliseconds as a long. A string with no offset is read as local time
        /// before conversion. For example, "1970-01-01T00:00:01Z" gives 1000.
        /// </summary>
        private object GetEpochDateTimeValue(string value)
        {
            var epochTime = DateTimeOffset.Parse(value);
            epochTime = epochTime.ToUniversalTime();
            return epochTime.ToUnixTimeMilliseconds();
        }
    }
}
