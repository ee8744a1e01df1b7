using LanvaRen.UEM.DesiredStateManagement.Entity.AdminActions;
using LanvaRen.UEM.DesiredStateManagement.Entity.DeviceState;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace LanvaRen.UEM.DesiredStateManagement.Services.Actions
{
    /// <summary>
    /// Interface to handle admin-actions on Desired State Management.
    /// </summary>
    public interface IAdminActionProvider
    {
        /// <summary>
        /// Saves the admin actions
        /// </summary>
        /// <param name="adminActionModels">admin action model</param>
        /// <param name="cancellationToken">Cancellation token</param>
        /// <returns></returns>
        Task<bool> SaveAdminActionsAsync(IEnumerable<AdminActionModel> adminActionModels, CancellationToken cancellationToken);

        /// <summary>
        /// Gets all the Admin actions for the deviceUuid, tenantUuid and userUuid.
        /// </summary>
        /// <param name="deviceUuid"></param>
        /// <param name="tenantUuid"></param>
        ///   <param name="userUuid"></param>
        /// <param name="cancellationToken"></param>
        /// <param name="status">admin action status</param>
        /// <returns>List of Admin Actions</returns>
        Task<List<AdminActionModel>> LoadAllAdminActionsAsync(Guid deviceUuid, Guid tenantUuid, Guid userUuid, CancellationToken cancellationToken, Entity.ActionStatus? status = null);

        /// <summary>
        /// Retrieves all the admin actions in DSM for the batch size mentioned and retention period in days.
        /// </summary>
        /// <param name="retentionPeriodInDays">The retention period in days.</param>
        /// <param name="retentionPeriodInDaysForFailedOrProcessedActions">The retention period in days.</param>
        /// <param name="batchSize">The batch size for the action count.</param>
        /// <param name="cancellationToken">Cancelation token passed by the calling method</param>
        /// <returns></returns>
        Task<List<AdminActionModel>> LoadAllAdminActionsAsync(int retentionPeriodInDays, int retentionPeriodInDaysForFailedOrProcessedActions, int batchSize, CancellationToken cancellationToken);

        /// <summary>
        /// Gets all the Admin actions for the deviceUuid, tenantUuid and userUuid.
        /// </summary>
        /// <param name="adminActionModels"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<bool> DeactivateMatchingAdminActionsAsync(IEnumerable<AdminActionModel> adminActionModels, CancellationToken cancellationToken);

        /// <summary>
        /// Update the action status for the matching action uuids
        /// </summary>
        /// <param name="adminActionUpdateStatusModels"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<List<AdminActionUpdateStatusResult>> UpdateAdminActionStatusAsync(List<AdminActionUpdateStatusModel> adminActionUpdateStatusModels, CancellationToken cancellationToken);

        /// <summary>
        /// Deletes Admin action.
        /// </summary>
        /// <param name="adminActions">Admin Actions that needs to be deleted</param>
        /// <param name="cancellationToken">Cancellation token passed by the calling method</param>
        /// <returns>Whether de actions are deleted successfully or not</returns>
        Task<bool> DeleteAdminActionsAsync(IEnumerable<AdminActionModel> adminActions, CancellationToken cancellationToken);

        /// <summary>
        /// Deactivates and save admin actions. 
        /// </summary>
        /// <remarks>Mainly used for boot traversal job feature. Keep in mind when extending.</remarks>
        /// <param name="adminActions">Admin Actions that needs to be updated</param>
        /// <param name="cancellationToken">Cancellation token passed by the calling method</param>
        /// <returns>Whether actions are deleted successfully or not</returns>
        Task<bool> DeactivateAndSaveAdminActionsAsync(IEnumerable<AdminActionModel> adminActions, CancellationToken cancellationToken);
    }
}
