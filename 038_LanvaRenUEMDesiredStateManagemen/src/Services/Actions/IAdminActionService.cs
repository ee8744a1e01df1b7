using LanvaRen.UEM.DesiredStateManagement.Entity;
using LanvaRen.UEM.DesiredStateManagement.Entity.AdminActions;
using LanvaRen.UEM.DesiredStateManagement.Entity.DeviceState;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace LanvaRen.UEM.DesiredStateManagement.Services.Actions
{
    /// <summary>
    /// Generic interface for admin action service.
    /// </summary>
    public interface IAdminActionService
    {
        /// <summary>
        /// Saves the admin action.
        /// </summary>
        /// <param name="adminActions">The admin action model.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns></returns>
        Task<bool> SaveAdminActionAsync(IEnumerable<AdminAction> adminActions, CancellationToken cancellationToken);

        /// <summary>
        /// Retrieves the device actions as required by DSM
        /// </summary>
        /// <param name="deviceUuid">Device which requires the actions</param>
        /// <param name="tenantUuid">Tenant uuid</param>
        /// <param name="cancellationToken">Cancellation token</param>
        /// <param name="userUuid">user uuid</param>
        /// <param name="statuses">Action status</param>
        /// <returns>Device actions</returns>
        Task<IEnumerable<AdminAction>> GetActionsAsync(
            Guid deviceUuid,
            Guid tenantUuid,
            CancellationToken cancellationToken,
            Guid userUuid = default,
            IEnumerable<ActionStatus> statuses = null);

        /// <summary>
        /// Save Admin Action V2 Contract.
        /// </summary>
        /// <param name="adminActionsModels">Input Model</param>
        /// <param name="cancellationToken">cancellation Tokem</param>
        /// <param name="deviceStates">Device states to correlate</param>
        /// <returns></returns>
        Task<bool> SaveAdminActionV2Async(List<AdminActionModel> adminActionsModels, CancellationToken cancellationToken, List<DeviceStateEntity> deviceStates);

        /// <summary>
        /// Loads all the admin actions for the given device,tenant and user 
        /// </summary>
        /// <param name="deviceUuid">device</param>
        /// <param name="tenantUuid">Tenant</param>
        /// <param name="userUuid">user</param>
        /// <param name="cancellationToken">Cancellation token</param>
        /// <param name="status">Admin action status</param>
        /// <returns>Admin actions</returns>
        Task<List<AdminActionModel>> GetAdminActionsAsync(
            Guid deviceUuid,
            Guid tenantUuid,
            Guid userUuid,
            CancellationToken cancellationToken,
            Entity.ActionStatus? status = null);
    }
}
