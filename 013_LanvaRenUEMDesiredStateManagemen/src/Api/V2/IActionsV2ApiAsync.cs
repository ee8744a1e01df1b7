/*
 * Declares the V2 get-actions call, which returns ActionResponseV2Model directly or, from the
 * WithHttpInfo form, wrapped in Client.ApiResponse. The call is addressed by a device Guid, a
 * required deviceType string and the tenant Guid; the user Guid is optional.
 */
#nullable enable

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Api.V2
{
    using System.Threading.Tasks;
    using LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2;

    public interface IActionsV2ApiAsync : LanvaRen.UEM.DesiredStateManagement.APIClient.Client.IApiAccessor
    {
        /// <summary>
        /// All nine parameters between uemTenantUuid and the token are optional and default to
        /// null. Six bool? flags sit in a row, so pass them by name: a positional true lands on
        /// whichever flag holds that slot.
        /// </summary>
        Task<ActionResponseV2Model> GetActionsAsync(System.Guid deviceUuid, string deviceType, System.Guid uemTenantUuid, System.Guid? userUuid = default, string? actionCategories = default, string? resourceTypes = default, bool? includeEntitledResources = default, bool? isOfflineCheckin = default, bool? includeDesiredResourcesList = default, bool? isSimulatedCheckin = default, bool? isInitialOfflineCheckin = default, bool? forceSync = default, System.Threading.CancellationToken cancellationToken = default);

        Task<Client.ApiResponse<ActionResponseV2Model>> GetActionsWithHttpInfoAsync(System.Guid deviceUuid, string deviceType, System.Guid uemTenantUuid, System.Guid? userUuid = default, string? actionCategories = default, string? resourceTypes = default, bool? includeEntitledResources = default, bool? isOfflineCheckin = default, bool? includeDesiredResourcesList = default, bool? isSimulatedCheckin = default, bool? isInitialOfflineCheckin = default, bool? forceSync = default, System.Threading.CancellationToken cancellationToken = default);
    }
}
