/*
 * Turns one targeted system update description into a response holding XML manifests and an app
 * policy. MapUpdateDetails derives one transaction identifier and threads it through the content
 * manifest, the deployment manifest and the policy entries, so all of them refer to the same
 * update. The deployment manifest pairs a CHECKPATCH patch query property with a detect method
 * whose condition names it. When extended properties exist, an install method is added whose
 * reboot keys come from the restart option. Policy data is assembled from restart, deferral and
 * schedule settings, and schedule policies are first screened so that entries with enum values
 * that fail to map are logged and dropped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanvaRen.UEM.SyncML.Generator.Model.Api.TargetedSystemUpdate;
using LanvaRen.UEM.SyncML.Generator.Util;
using LanvaRen.UEM.SyncML.Generator.Xsd;
using Microsoft.Extensions.Logging;
using Action = LanvaRen.UEM.SyncML.Generator.Xsd.Action;
using ApiRecurrence = LanvaRen.UEM.SyncML.Generator.Model.Api.TargetedSystemUpdate.Recurrence;
using ApiSchedulePolicy = LanvaRen.UEM.SyncML.Generator.Model.Api.TargetedSystemUpdate.SchedulePolicy;
using DeviceRestartOption = LanvaRen.UEM.SyncML.Generator.Model.Api.TargetedSystemUpdate.DeviceRestartOption;
using Frequency = LanvaRen.UEM.SyncML.Generator.Xsd.Frequency;
using NotificationMethod = LanvaRen.UEM.SyncML.Generator.Model.Api.TargetedSystemUpdate.NotificationMethod;
using Recurrence = LanvaRen.UEM.SyncML.Generator.Xsd.Recurrence;
using SchedulePolicy = LanvaRen.UEM.SyncML.Generator.Xsd.SchedulePolicy;
using TimeWindow = LanvaRen.UEM.SyncML.Generator.Xsd.TimeWindow;
using TimeZone = LanvaRen.UEM.SyncML.Generator.Xsd.TimeZone;

namespace LanvaRen.UEM.SyncML.Generator.Model.Api.Hub
{
    public class TargetedSystemUpdateSchemaMapper
    {
        /// <summary>
        /// Used as InstallContext when the update has no extended properties or no deployment
        /// method.
        /// </summary>
        private const string DefaultInstallContext = "Device";
        /// <summary>
        /// The single data contingency property takes this id and the detect method's Condition
        /// points back to it, so the two must stay equal.
        /// </summary>
        private const string CheckPatchIdentifier = "CHECKPATCH";
        private const string DetectMethodType = "CONDITION";
        private const string InstallMethodType = "EXEC";
        private const string ForceReboot = "ForceReboot";
        private const string PerformReboot = "PerformReboot";
        /// <summary>
        /// Used only for schedule warnings; every call goes through ?. so a null logger just skips
        /// them.
        /// </summary>
        private readonly ILogger logger;
        private readonly ContentManifestMapper contentManifestMapper = new ContentManifestMapper();

        public TargetedSystemUpdateSchemaMapper(ILogger logger) => this.logger = logger;

        /// <summary>
        /// updateDetails and its DeploymentConfiguration are dereferenced directly and must be
        /// non-null. A null ExtendedProperties gives the default install context, no install method
        /// and null PolicyData.
        /// </summary>
        public TargetedSystemUpdateResponse MapUpdateDetails(TargetedSystemUpdateDetails updateDetails)
        {
            var contentManifests = new List<string>();
            var deploymentManifests = new List<string>();

            // This identifier becomes both manifest ids, the response identifier and every AppId
            // in the policies.
            var transactionIdentifier = updateDetails.TargetedSystemUpdateUuid.SurroundWithBraces();
            var windowsProperties = updateDetails.DeploymentConfiguration.ExtendedProperties;

            // One content manifest and one deployment manifest are produced per update, though the
            // response exposes them as lists.
            contentManifests.Add(MapContentManifest(transactionIdentifier, updateDetails));
            deploymentManifests.Add(MapDeploymentManifest(transactionIdentifier, updateDetails));

            return new TargetedSystemUpdateResponse
            {
                ContentManifests = contentManifests,
                DeploymentManifests = deploymentManifests,
                TargetedSystemUpdateIdentifier = transactionIdentifier,
                InstallContext = windowsProperties?.DeploymentMethod?.InstallContext ?? DefaultInstallContext,
                PolicyData = MapPolicyData(transactionIdentifier, windowsProperties?.PolicyData)
            };
        }

        public string MapContentManifest(string transactionIdentifier, TargetedSystemUpdateDetails updateDetails)
        {
            // ContentManifestMapper builds the structure from the distribution contents, and
            // XmlUtil.CreateXml turns it into the returned string.
            var contentManifest = contentManifestMapper.CreateContentManifest(transactionIdentifier, updateDetails.DistributionContents);

            return XmlUtil.CreateXml(contentManifest);
        }

        public string MapDeploymentManifest(string transactionIdentifier, TargetedSystemUpdateDetails updateDetails)
        {
            var windowsProperties = updateDetails.DeploymentConfiguration.ExtendedProperties;
            var contentManifestIdentity = new ContentManifestIdentity
            {
                Id = transactionIdentifier
            };
            // Revision is fixed at 0 while the update's RevisionNumber goes into Version. The two
            // UUIDs pass through SurroundWithBraces, like the transaction identifier.
            var identity = new DeploymentManifestIdentity
            {
                Id = transactionIdentifier,
                Revision = 0,
                Name = updateDetails.UpdateName,
                Version = updateDetails.RevisionNumber,
                Architecture = windowsProperties?.DeploymentMethod?.Architecture, // this can be null when update don't have install method (i.e. update descendants)
                DeploymentVersionUuid = updateDetails.DeploymentConfiguration.DeploymentVersionUuid.ToString().SurroundWithBraces(),
                ResourceType = DeploymentManifestIdentityResourceType.TargetedSystemUpdate.ToString(),
                ArticleID = updateDetails.ArticleId,
                ExternalID = updateDetails.ExternalUpdateUuid.SurroundWithBraces()
            };
            var dataContingencies = MapDataContingencies(updateDetails);
            var methods = MapDeploymentMethods(windowsProperties);
            // Requirements is an empty array rather than null. Deploy holds the install method,
            // when present, followed by the detect method.
            var deploymentManifest = new DeploymentManifest
            {
                ContentManifestIdentity = contentManifestIdentity,
                Identity = identity,
                Properties = dataContingencies.ToArray(),
                Requirements = Array.Empty<string>(),
                Deploy = methods.ToArray()
            };

            return XmlUtil.CreateXml(deploymentManifest);
        }

        /// <summary>
        /// Install, if any, comes first and detect is always last, so a manifest without extended
        /// properties gets only the detect method.
        /// </summary>
        private List<DeploymentManifestMethod> MapDeploymentMethods(WindowsUpdateExtendedProperties windowsProperties)
        {
            var methods = new List<DeploymentManifestMethod>();

            if (windowsProperties != null)
            {
                var installMethod = MapInstallMethod(windowsProperties);
                methods.Add(installMethod);
            }

            var detectMethod = MapDetectMethod();
            methods.Add(detectMethod);

            return methods;
        }

        private List<DeploymentManifestProperty> MapDataContingencies(TargetedSystemUpdateDetails updateDetails)
        {
            // A single property whose patch query carries the article id, the revision number as
            // minimum version and the external id.
            var dataContingencies = new List<DeploymentManifestProperty>
            {
                new DeploymentManifestProperty
                {
                    Id = CheckPatchIdentifier,
                    Item = new PatchQuery
                    {
                        ArticleID = updateDetails.ArticleId,
                        MinVersion = updateDetails.RevisionNumber,
                        ExternalID = updateDetails.ExternalUpdateUuid.SurroundWithBraces()
                    }
                }
            };

            return dataContingencies;
        }

        /// <summary>
        /// The detect method has no keys; it is a CONDITION that evaluates the CHECKPATCH property.
        /// </summary>
        private DeploymentManifestMethod MapDetectMethod()
        {
            return new DeploymentManifestMethod
            {
                Id = DeploymentManifestMethodID.detect,
                Type = DetectMethodType,
                Condition = CheckPatchIdentifier
            };
        }

        /// <summary>
        /// Reboot keys are written as "true" or "false". FORCE_RESTART gives ForceReboot true and
        /// PerformReboot true, and USER_ENGAGED_RESTART gives false and true. Any other option, or
        /// missing policy data or restart behaviour, gives false and false, because the
        /// null-propagated comparison is then false.
        /// </summary>
        private DeploymentManifestMethod MapInstallMethod(WindowsUpdateExtendedProperties properties)
        {
            var policyData = properties.PolicyData;
            var installMethod = new DeploymentManifestMethod
            {
                Id = DeploymentManifestMethodID.install,
                Type = InstallMethodType
            };
            installMethod.Key = new List<DeploymentManifestMethodKey>
            {
                new DeploymentManifestMethodKey
                {
                    Name = ForceReboot,
                    Value = GetValue<bool>(policyData?.RestartBehaviour?.DeviceRestartOption == DeviceRestartOption.FORCE_RESTART) // force_restart
                },
                new DeploymentManifestMethodKey
                {
                    Name = PerformReboot,
                    Value = GetValue<bool>(policyData?.RestartBehaviour?.DeviceRestartOption == DeviceRestartOption.FORCE_RESTART || policyData?.RestartBehaviour?.DeviceRestartOption == DeviceRestartOption.USER_ENGAGED_RESTART)
                }
            }.ToArray();

            return installMethod;
        }

        /// <summary>
        /// Returns null when there is no policy data. Otherwise, any section not produced below
        /// stays null, so RestartOptions, DeferralOptions and Schedules may all be null together.
        /// </summary>
        private AppPolicy MapPolicyData(string transactionIdentifier, PolicyData policyData)
        {
            if (policyData == null)
            {
                return null;
            }

            // restart behavior will be added as policy only when restart type = user_engaged_restart
            var restartOptions = policyData.RestartBehaviour?.DeviceRestartOption == DeviceRestartOption.USER_ENGAGED_RESTART &&
                                 (policyData.RestartBehaviour?.RestartDeadlineInDays ?? 0) > 0 ?
                                     new[]
                                     {
                                         new RestartOption
                                         {
                                             // Example: USER_ENGAGED_RESTART with a 3-day deadline
                                             // gives one option with DelayAfter "3". A null or 0
                                             // deadline gives no restart option even for that
                                             // restart type.
                                             AppId = transactionIdentifier,
                                             DelayAfter = policyData.RestartBehaviour.RestartDeadlineInDays.ToString(),
                                             SystemPromptTimeout = 10
                                         }
                                     } : null;

            // Stays null when deferral is not allowed, when no options are given, or when the
            // notification method matches neither case.
            DeferralOption[] deferralOptions = null;
            if (policyData.AllowDeferral && policyData.DeferralOptions != null)
            {
                switch (policyData.DeferralOptions.NotificationMethod)
                {
                    // UEM deferral carries the count limit, the days before automatic install and
                    // the dialog text, but no interval.
                    case NotificationMethod.UEM:
                        deferralOptions = new[]
                        {
                            new DeferralOption
                            {
                                AppId = transactionIdentifier,
                                UseUEMDeferral = true,
                                MaxNoOfDeferrals = policyData.DeferralOptions.MaxDeferralTimes,
                                MaxDeferralDurationInDays = policyData.DeferralOptions.DaysUntilAutomaticInstall,
                                DeferralHeader = policyData.DeferralOptions.DeferralMessageTitle,
                                DeferralMessage = policyData.DeferralOptions.DeferralMessage,
                                ExitCodes = null
                            }
                        };
                        break;
                    // Custom deferral carries only the hourly interval.
                    case NotificationMethod.CUSTOM:
                        deferralOptions = new[]
                        {
                            new DeferralOption
                            {
                                AppId = transactionIdentifier,
                                UseUEMDeferral = false,
                                Interval = policyData.DeferralOptions.DeferralIntervalInHours,
                                ExitCodes = null
                            }
                        };
                        break;
                }
            }

            var appPolicy = new AppPolicy
            {
                Policies = new Policies
                {
                    RestartOptions = restartOptions,
                    ServiceHours = null,
                    DeferralOptions = deferralOptions,
                    KeepAppOptions = null,
                    Schedules = null
                }
            };

            // A null list leaves Schedules null. An empty list, or one where every entry is
            // rejected, gives an empty array.
            if (policyData.SchedulePolicies != null)
            {
                // Only policies that passed FindValidSchedulePolicies reach this mapping, so their
                // time zone, actions, frequency and days were already accepted by TryMapEnumValue.
                // A null TimeWindows stays null.
                var schedules = FindValidSchedulePolicies(policyData.SchedulePolicies)
                                .Select(sp => new SchedulePolicy
                                {
                                    Actions = sp.Actions.Select(a => EnumUtil.MapEnumValue<Action>(a)).ToArray(),
                                    StartDate = sp.StartDate,
                                    EndDate = sp.EndDate,
                                    TimeZone = EnumUtil.MapEnumValue<TimeZone>(sp.TimeZone),
                                    Recurrence = GetRecurrenceValue(sp.Recurrence),
                                    TimeWindows = sp.TimeWindows?.Select(tw => new TimeWindow
                                                                  {
                                                                      StartTime = tw.StartTime,
                                                                      DurationInMinutes = tw.DurationInMinutes
                                                                  }).ToArray()
                                })
                                .ToArray();
                appPolicy.Policies.Schedules = schedules;
            }

            return appPolicy;
        }

        /// <summary>
        /// Each check scans the whole input and logs one warning per offending policy, so a policy
        /// with several problems is logged once per problem but removed once. Rejected entries have
        /// an unmappable time zone or action, no recurrence, an unmappable frequency, a weekly
        /// frequency without days, or an unmappable day. Except is a set operation, so duplicate
        /// entries also collapse to one.
        /// </summary>
        private IEnumerable<ApiSchedulePolicy> FindValidSchedulePolicies(List<ApiSchedulePolicy> input)
        {
            if (input == null || !input.Any())
            {
                return Enumerable.Empty<ApiSchedulePolicy>();
            }

            var invalidTimeZone = input.Where(sp => !EnumUtil.TryMapEnumValue(sp.TimeZone, out TimeZone _)).ToList();
            foreach (var schedulePolicy in invalidTimeZone)
            {
                logger?.LogWarning("Schedule policy with start date {StartDate} has invalid TimeZone value '{TimeZone}'", schedulePolicy.StartDate, schedulePolicy.TimeZone);
            }

            var invalidActions = input.Where(sp => sp.Actions.Any(a => !EnumUtil.TryMapEnumValue(a, out Action _))).ToList();
            foreach (var schedulePolicy in invalidActions)
            {
                logger?.LogWarning("Schedule policy with start date {StartDate} has invalid Action value(s) '{Actions}'", schedulePolicy.StartDate, schedulePolicy.Actions);
            }

            // This query is not materialized, nor are the two below it, so Except evaluates them
            // again. The result is the same because the input does not change in between.
            var missingRecurrence = input.Where(sp => sp.Recurrence == null);
            foreach (var schedulePolicy in missingRecurrence)
            {
                logger?.LogWarning("Schedule policy with start date {StartDate} has missing Recurrence value", schedulePolicy.StartDate);
            }

            var invalidFrequency = input.Where(sp => sp.Recurrence != null && !EnumUtil.TryMapEnumValue(sp.Recurrence.Frequency, out Frequency _));
            foreach (var schedulePolicy in invalidFrequency)
            {
                logger?.LogWarning("Schedule policy with start date {StartDate} has invalid Frequency value '{Frequency}'", schedulePolicy.StartDate, schedulePolicy.Recurrence.Frequency);
            }

            // Weekly is the only frequency that requires days; any other frequency with an empty
            // ByDay passes this check.
            var missingByDays = input.Where(sp => sp.Recurrence != null && EnumUtil.TryMapEnumValue(sp.Recurrence.Frequency, out Frequency freqValue) && freqValue == Frequency.WEEKLY && (sp.Recurrence.ByDay == null || sp.Recurrence.ByDay.Length == 0));
            foreach (var schedulePolicy in missingByDays)
            {
                logger?.LogWarning("Schedule policy with start date {StartDate} and weekly frequency has missing ByDays value", schedulePolicy.StartDate);
            }

            // Days are checked whenever present, whatever the frequency.
            var invalidByDays = input.Where(sp => sp.Recurrence?.ByDay != null && sp.Recurrence.ByDay.Any(d => !EnumUtil.TryMapEnumValue(d, out DayOfWeek _))).ToList();
            foreach (var schedulePolicy in invalidByDays)
            {
                logger?.LogWarning("Schedule policy with start date {StartDate} has invalid ByDay value(s) '{ByDays}'", schedulePolicy.StartDate, schedulePolicy.Recurrence.ByDay);
            }

            return input.Except(invalidTimeZone)
                        .Except(invalidActions)
                        .Except(missingRecurrence)
                        .Except(invalidFrequency)
                        .Except(missingByDays)
                        .Except(invalidByDays);
        }

        /// <summary>
        /// Null stays null. Interval is copied unchanged, and a null ByDay stays null.
        /// </summary>
        private Recurrence GetRecurrenceValue(ApiRecurrence source)
        {
            if (source == null)
            {
                return null;
            }

            return new Recurrence
            {
                Frequency = EnumUtil.MapEnumValue<Frequency>(source.Frequency),
                Interval = source.Interval,
                ByDay = source.ByDay?.Select(d => EnumUtil.MapEnumValue<DayOfWeek>(d)).ToArray()
            };
        }

        /// <summary>
        /// Example: true becomes "True", which is lowercased to "true". A null value falls back to
        /// default(T), so a null bool gives "false".
        /// </summary>
        private string GetValue<T>(T? value)
            where T : struct
        {
            return value.GetValueOrDefault().ToString().ToLowerInvariant();
        }
    }
}
