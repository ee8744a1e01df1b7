/*
 * Turns resources installed through workflows on this device into permanent INSTALL overrides held
 * by the desired-state override service, and later checks whether that migration is complete.
 * Migration asks the workflow provider for each resource's workflow steps and reads the device and
 * user ids from device settings. It then builds candidate overrides, drops those the override
 * service already holds, and sends the rest to the override processor in a single request.
 * Validation rereads the stored overrides and requires a matching permanent override for every
 * workflow step reported. Both paths share only the injected services and the static map from
 * resource type to workflow tag.
 */
using LanvaRen.UEM.DesiredStateManagement.Entity;
using LanvaRen.UEM.DesiredStateManagement.Entity.Overrides;
using LanvaRen.UEM.DesiredStateManagement.Result;
using LanvaRen.UEM.DesiredStateManagement.Services.Overrides;
using VELVEREN.Win32.Utilities.DeviceSettingsProvider;
using VELVEREN.Win32.Utilities.Extensions;
using Core.Model;
using Core.Provider;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using EvviNo.Hub.Common;
using EvviNo.Hub.Device.Management.Models;
using EvviNo.Hub.Win32Agent.DSM.Migration.Workflow.Model;
using OverrideModel = LanvaRen.UEM.DesiredStateManagement.Entity.Overrides.OverrideModel;

namespace EvviNo.Hub.Win32Agent.DSM.Migration.Workflow;

public class WorkflowResourceMigrator : IWorkflowResourceMigrator
{
    private readonly IOverrideProcessor overrideProcessor;
    private readonly IOverrideService overrideService;
    private readonly IWorkflowProvider workflowProvider;
    private readonly IDeviceSettingsProvider deviceSettingsProvider;
    private readonly ILogger<WorkflowResourceMigrator> logger;

    /// <summary>
    /// Only APPS and PROFILES have a tag, so any other ResourceType makes the indexer throw
    /// KeyNotFoundException. Migration catches that and returns false; validation lets it
    /// propagate.
    /// </summary>
    private static readonly IDictionary<ResourceType, string> ResourceTypeToResourceTagMap = new Dictionary<ResourceType, string>()
    {
        { ResourceType.APPS, "Windows10.InstallApplication" },
        { ResourceType.PROFILES, "Windows10.InstallProfile" }
    };

    public WorkflowResourceMigrator(IOverrideProcessor overrideProcessor, IOverrideService overrideService, IWorkflowProvider workflowProvider,
        IDeviceSettingsProvider deviceSettingsProvider, ILogger<WorkflowResourceMigrator> logger)
    {
        this.overrideProcessor = overrideProcessor;
        this.overrideService = overrideService;
        this.workflowProvider = workflowProvider;
        this.deviceSettingsProvider = deviceSettingsProvider;
        this.logger = logger;
    }

    public async Task<bool> MigrateWorkflowInstalledResourcesAsync(IEnumerable<Resource> workflowInstalledResources)
    {
        try
        {
            // A null or empty input returns true at once without calling any service, so an empty
            // migration counts as a success.
            if (workflowInstalledResources is not null && workflowInstalledResources.Any())
            {
                // Create ResourceUuids with type list to get workflow steps
                var resourceUuidsWithType = workflowInstalledResources.Select(r => (ResourceUuid: r.Uuid,
                    TagName: ResourceTypeToResourceTagMap[r.Type])).ToList();

                // Get workflow steps for the resources
                var workflowSteps = await this.workflowProvider.GetWorkflowStepsForResourcesAsync(resourceUuidsWithType).ConfigureAwait(false);
                this.logger.LogDebug("The workflow steps are {@WorkflowSteps}", workflowSteps);

                // Guid.Parse throws FormatException when DeviceId or UserUuid is not a GUID; the
                // catch below turns that into a false result.
                var deviceSettings = await this.deviceSettingsProvider.ProvideDeviceSettingsAsync().ConfigureAwait(false);
                var deviceUuid = Guid.Parse(deviceSettings.DeviceId);
                var userUuid = Guid.Parse(deviceSettings.UserUuid);

                // Create overrides based on downloaded resources
                var overridesFromResources = this.GetOverridesFromWorkflowInstalledResources(
                    workflowInstalledResources, workflowSteps, deviceUuid, userUuid);

                // Get existing overrides to avoid duplicates
                var resourceTypeTobeMigrated = workflowInstalledResources.Select(r => r.Type).Distinct().ToList();
                // Existing overrides are fetched only for the resource types being migrated,
                // scoped to this user, device and tenant, so the duplicate filter compares against
                // that set only.
                var overrideModels = await this.overrideService.GetOverridesAsync(userUuid, deviceUuid,
                    Constants.TenantUuid, resourceTypeTobeMigrated, System.Threading.CancellationToken.None).ConfigureAwait(false);

                // Filter override to be saved to DSM DB
                var overridesToSave = this.FilterExistingOverrides(overridesFromResources, overrideModels);

                // The request is built and sent even when filtering left no overrides to save.
                var overrideRequest = this.GetOverrideRequest(overridesToSave, deviceUuid, userUuid);

                // The second argument evaluates to 14400.
                var response = await this.overrideProcessor.ProcessOverridesAsync(overrideRequest, 4 * 60 * 60, System.Threading.CancellationToken.None).ConfigureAwait(false);
                if (response.Faults.Any())
                {
                    this.logger.LogError("The override creation for workflow installed resources failed with faults {@Overrides} : {@Faults}", overrideRequest, response.Faults);
                    // Since it can be retried we are reporting the failure so that next time it can try to migrate again.
                    return false;
                }

                this.logger.LogDebug("Created overrides {@Overrides} for workflow installed resources {@WorkflowInstalledResources}", overrideRequest, workflowInstalledResources);
            }

            // Reached both when there was nothing to migrate and when the processor reported no
            // faults.
            return true;
        }
        catch (Exception ex)
        {
            // Every exception is caught here, including a missing tag mapping, a malformed id or a
            // provider failure, so this method reports failure through its return value rather
            // than by throwing.
            this.logger.LogError(ex, "Exception occured while trying to migrate workflow installed resources");
            return false;
        }
    }

    /// <summary>
    /// Has no try/catch, so provider, parsing and tag-lookup exceptions reach the caller. All
    /// returns true for an empty step list, so a type with no workflow steps validates as complete.
    /// </summary>
    public async Task<bool> ValidateMigrationCompletedAsync(IEnumerable<ResourceType> resourceTypeToMigrate)
    {
        var deviceSettings = await this.deviceSettingsProvider.ProvideDeviceSettingsAsync().ConfigureAwait(false);
        var deviceUuid = Guid.Parse(deviceSettings.DeviceId);
        var userUuid = Guid.Parse(deviceSettings.UserUuid);

        var overridesInDsm = await this.overrideService.GetOverridesAsync(userUuid, deviceUuid, Constants.TenantUuid, resourceTypeToMigrate.ToList(), System.Threading.CancellationToken.None).ConfigureAwait(false);

        var validationResult = (await this.workflowProvider.GetWorkflowStepsWithStatusForResourceTypesAsync(resourceTypeToMigrate.Select(r => ResourceTypeToResourceTagMap[r]))
            .ConfigureAwait(false))
            .All(ws =>
            {
                return overridesInDsm.Any(o =>
                {
                    // A step counts as migrated only if some override has a source name equal to
                    // the step name ignoring case, source type "Workflow", a source identifier
                    // equal to the step's workflow id ignoring case, and type PERMANENT.
                    if (o.Source?.SourceInfo?.Name?.Equals(ws.StepName, StringComparison.OrdinalIgnoreCase) ?? false)
                    {
                        // Unlike the other checks, this comparison is ordinal and case-sensitive,
                        // so a stored source type of "workflow" does not match.
                        if (o.Source.Type?.Equals("Workflow") ?? false)
                        {
                            if (o.Source.SourceInfo.Identifier?.Equals(ws.WorkflowUuid, StringComparison.OrdinalIgnoreCase) ?? false)
                            {
                                return (o.OverrideType == OverrideType.PERMANENT);
                            }
                        }
                    }

                    return false;
                });
            });

        return validationResult;
    }

    /// <summary>
    /// Builds one override for each resource whose workflow is flagged deleted, and one override
    /// per step with a status for every other resource. For example, a resource with three step
    /// statuses, two of them non-empty, yields two overrides.
    /// </summary>
    private IReadOnlyCollection<OverrideModel> GetOverridesFromWorkflowInstalledResources(
        IEnumerable<Resource> workflowInstalledResources,
        IReadOnlyCollection<WorkflowStepStatusesForResourceModel> workflowSteps,
        Guid deviceUuid, Guid userUuid)
    {
        var overrides = new List<OverrideModel>();
        foreach (var resource in workflowInstalledResources)
        {
            // Create override for deleted resources
            if (resource.Properties.GetBoolValue("is_workflow_deleted", false))
            {
                // Deleted-workflow overrides carry the source type "DeletedWorkflow" and no
                // SourceInfo, so their identifier compares as null in FilterExistingOverrides.
                overrides.Add(new OverrideModel
                {
                    DeviceUuid = deviceUuid,
                    ResourceUuid = resource.Uuid,
                    UserUuid = userUuid,
                    TenantUuid = Constants.TenantUuid,
                    ActionType = "INSTALL",
                    OverrideType = OverrideType.PERMANENT,
                    Status = OverrideStatus.PENDING,
                    Target = resource.Properties.GetValueOrEmpty("target"),
                    Version = resource.Properties.GetValueOrEmpty("version"),
                    MetaData = resource.Properties,
                    ResourceType = resource.Type,
                    Source = new Source
                    {
                        Type = "DeletedWorkflow"
                    }
                });

                continue;
            }

            // Create override for normal resources
            var workflowStepStatuses = workflowSteps.SingleOrDefault(w => w.ResourceUuid == resource.Uuid)?.StepStatuses;

            if (workflowStepStatuses != null)
            {
                foreach (var stepStatus in workflowStepStatuses)
                {
                    // Steps with a null or empty status are skipped, so they add no override.
                    if (!string.IsNullOrEmpty(stepStatus.Status))
                    {
                        overrides.Add(new OverrideModel
                        {
                            DeviceUuid = deviceUuid,
                            ResourceUuid = resource.Uuid,
                            UserUuid = userUuid,
                            TenantUuid = Constants.TenantUuid,
                            ActionType = "INSTALL",
                            OverrideType = OverrideType.PERMANENT,
                            Status = OverrideStatus.PENDING,
                            Target = resource.Properties.GetValueOrEmpty("target"),
                            Version = resource.Properties.GetValueOrEmpty("version"),
                            MetaData = resource.Properties,
                            ResourceType = resource.Type,
                            Source = new Source
                            {
                                Type = "Workflow",
                                SourceInfo = new SourceInfo
                                {
                                    Identifier = stepStatus.WorkflowUuid,
                                    Name = stepStatus.StepName
                                }
                            }
                        });
                    }
                }
            }
        }

        return overrides;
    }

    /// <summary>
    /// Keeps only the candidates that have no matching stored override. Source type and identifier
    /// compare ignoring case, and two null identifiers count as equal.
    /// </summary>
    private IReadOnlyCollection<OverrideModel> FilterExistingOverrides(IReadOnlyCollection<OverrideModel> overridesFromResources,
        IEnumerable<OverrideModel> overridesThatExist)
    {
        return overridesFromResources.Where(ovFromRes => !overridesThatExist.Any(existingOv =>
        {
            if (existingOv.DeviceUuid == ovFromRes.DeviceUuid &&
            existingOv.UserUuid == ovFromRes.UserUuid &&
            existingOv.ResourceUuid == ovFromRes.ResourceUuid &&
            string.Equals(existingOv.Source?.Type, ovFromRes.Source.Type, StringComparison.OrdinalIgnoreCase) &&
            string.Equals(existingOv.Source?.SourceInfo?.Identifier, ovFromRes.Source.SourceInfo?.Identifier, StringComparison.OrdinalIgnoreCase) &&
            ((string.IsNullOrWhiteSpace(ovFromRes.Version) && string.IsNullOrWhiteSpace(existingOv.Version)) || VersionHelper.Equals(existingOv.Version, ovFromRes.Version, true, existingOv.ResourceType)) &&
                ((string.IsNullOrWhiteSpace(ovFromRes.Target)) || string.Equals(existingOv.Target, ovFromRes.Target, StringComparison.OrdinalIgnoreCase)))
            {
                return true;
            }

            return false;
        })).ToList();
    }

    /// <summary>
    /// Wraps the overrides with a minimal device state that sets only the device uuid, enrollment
    /// user and tenant. The entitlement check is switched off for this request.
    /// </summary>
    private OverrideRequest GetOverrideRequest(IReadOnlyCollection<OverrideModel> overrides, Guid deviceUuid, Guid userUuid)
    {
        return new OverrideRequest
        {
            DeviceState = new LanvaRen.UEM.DesiredStateManagement.Entity.DeviceState.DeviceStateEntity
            {
                Uuid = deviceUuid,
                EnrollmentUserUuid = userUuid,
                TenantUuid = Constants.TenantUuid
            },
            SkipEntitlementsCheck = true,
            Overrides = overrides
        };
    }
}
