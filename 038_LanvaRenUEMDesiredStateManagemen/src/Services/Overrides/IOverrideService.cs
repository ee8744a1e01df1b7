/*
 * Declares the contract for saving, reading, updating and deleting override records, each
 * operation scoped by a tenant. Most reads and writes are narrowed further by user and device.
 * Callers save or update `OverrideModel` lists and read them back through four `GetOverridesAsync`
 * overloads. They remove records by request, in bulk, by matching resource or by source. Several
 * delete methods take `DeviceStateEntity` sequences alongside the requests, and the one-time
 * persistable methods link override cleanup to action results. Only signatures are declared, so
 * ordering, return meanings and failure handling belong to each implementation.
 */
using LanvaRen.UEM.DesiredStateManagement.Entity;
using LanvaRen.UEM.DesiredStateManagement.Entity.DeviceState;
using LanvaRen.UEM.DesiredStateManagement.Entity.Action;
using LanvaRen.UEM.DesiredStateManagement.Entity.ActionsStatus;
using LanvaRen.UEM.DesiredStateManagement.Entity.Overrides;
using LanvaRen.UEM.DesiredStateManagement.Result;

namespace LanvaRen.UEM.DesiredStateManagement.Services.Overrides;

public interface IOverrideService
{
    Task<bool> SaveAsync(List<OverrideModel> overrides, Guid tenantUuid, CancellationToken cancellationToken);

    Task<IEnumerable<OverrideModel>> GetOverridesAsync(
        Guid userUuid,
        Guid deviceUuid,
        Guid tenantUuid,
        CancellationToken cancellationToken);

    /// <summary>
    /// Overload narrowed by resource type. A caller that omits `enrollmentDate` passes
    /// `default(DateTime)`, which is `DateTime.MinValue`. A caller that omits `isDeviceCompliant`
    /// passes null.
    /// </summary>
    Task<IEnumerable<OverrideModel>> GetOverridesAsync(
        Guid userUuid,
        Guid deviceUuid,
        Guid tenantUuid,
        IReadOnlyCollection<ResourceType> resourceTypes,
        CancellationToken cancellationToken,
        DateTime enrollmentDate = default,
        bool? isDeviceCompliant = default);

    /// <summary>
    /// Batch overload in which each tuple names one user, device and tenant. A single call can
    /// therefore span several tenants, unlike the overloads that take one `tenantUuid`.
    /// </summary>
    Task<IEnumerable<OverrideModel>> GetOverridesAsync(IEnumerable<(Guid userUuid, Guid deviceUuid, Guid tenantUuid)> userDeviceUuids, CancellationToken cancellationToken);

    /// <summary>
    /// Each filter key maps to a collection of accepted string values, and both levels are passed
    /// as read-only interfaces.
    /// </summary>
    Task<IEnumerable<OverrideModel>> GetOverridesAsync(
        Guid userUuid,
        Guid deviceUuid,
        Guid tenantUuid,
        IReadOnlyDictionary<string, IReadOnlyCollection<string>> filters,
        CancellationToken cancellationToken);

    /// <summary>
    /// Returns `OverridesV2Model` entries rather than `OverrideModel`. It is keyed by device,
    /// tenant and customer with no user, and it takes the device type as a plain string.
    /// </summary>
    Task<List<OverridesV2Model>> GetBlockingOverridesAsync(Guid deviceUuid, Guid tenantUuid, Guid customerUuid, IReadOnlyCollection<ResourceType> resourceTypes, string deviceType, CancellationToken cancellationToken);

    Task DeleteOverridesAsync(IEnumerable<DeleteOverrideRequest> deleteActionsRequests, Guid tenantUuid, IEnumerable<DeviceStateEntity> deviceStates, CancellationToken cancellationToken);

    /// <summary>
    /// Bulk delete driven by a single `OverrideRequest`, with results reported per device through
    /// `BulkDeviceResponse`.
    /// </summary>
    Task<BulkDeviceResponse<OverrideModel>> DeleteOverridesBulkAsync(
        OverrideRequest overrideRequest,
        Guid tenantUuid,
        CancellationToken cancellationToken);

    /// <summary>
    /// Bulk delete driven by many detail requests, which also receives the device states that the
    /// requests apply to.
    /// </summary>
    Task<BulkDeviceResponse<OverrideModel>> DeleteOverridesBulkAsync(
        IEnumerable<DeleteOverridesByDetailsRequest> deleteOverridesRequests,
        Guid tenantUuid,
        IEnumerable<DeviceStateEntity> deviceStates,
        CancellationToken cancellationToken);

    Task UpdateOverridesStatusAsync(Guid userUuid,
        Guid deviceUuid,
        Guid tenantUuid,
        IEnumerable<OverrideModel> overrides,
        CancellationToken cancellationToken);

    Task<bool> UpdateStatusAsync(IEnumerable<OverrideModel> overrides, OverrideStatus newStatus, CancellationToken cancellationToken);

    Task<bool> UpdateAsync(List<OverrideModel> overrides, Guid tenantUuid, CancellationToken cancellationToken);

    /// <summary>
    /// Takes no tenant, so any scoping comes from the passed models themselves.
    /// </summary>
    Task PurgeStaleOneTimePersistableOverridesAsync(
        List<OverrideModel> overrides,
        CancellationToken cancellationToken);

    Task<BulkResponse<Entity.Overrides.DeleteMatchingOverrideModel>> DeleteMatchingOverridesAsync(
        IEnumerable<DeleteOverrideRequest> deleteRequests,
        MatchingResource matchingResource,
        Guid tenantUuid,
        IEnumerable<DeviceStateEntity> deviceStates,
        CancellationToken cancellationToken);

    /// <summary>
    /// If `blockedActionsToBeInitialized` is omitted it arrives as null, since it is a reference
    /// type.
    /// </summary>
    Task<bool> UpdateOnetimePersistableStatusesAsync(
        Guid tenantUuid,
        Guid userUuid,
        Guid deviceUuid,
        IEnumerable<ActionModel> updatedActions,
        CancellationToken cancellationToken,
        HashSet<Guid> blockedActionsToBeInitialized = default);

    Task PurgeStaleOneTimeOverridesForTerminalActionsAsync(
        Guid tenantUuid,
        IEnumerable<ActionStatusUpdateResult> terminalActionResults,
        CancellationToken cancellationToken);

    /// <summary>
    /// Scoped only by tenant and source string, with no user or device narrowing.
    /// </summary>
    Task DeleteOverridesBySourceAsync(Guid tenantUuid, string source, CancellationToken cancellationToken);

}
