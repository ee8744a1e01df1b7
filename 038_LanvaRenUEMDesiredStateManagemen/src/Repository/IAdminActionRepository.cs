using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using LanvaRen.UEM.DesiredStateManagement.Entity.ActionsStatus;
using LanvaRen.UEM.DesiredStateManagement.Entity.AdminActions;

namespace LanvaRen.UEM.DesiredStateManagement.Repository
{
    public interface IAdminActionRepository
    {
        /// <summary>
        /// To save the list of admin actions into dsm.admin_action table.
        /// </summary>
        /// <param name="entities">List of admin action entities</param>
        /// <param name="cancellationToken">For cancelling the asynchronous operation</param>
        /// <returns>Boolean indicating the status of database save operation</returns>
        Task<bool> SaveAdminActionsAsync(IEnumerable<AdminActionEntity> entities, CancellationToken cancellationToken);

        /// <summary>
        /// load the Admin Actions based on the given query filter attributes.
        /// </summary>
        /// <param name="adminActionfilterAttributes">Filter Attributes</param>
        /// <param name="cancellationToken">For cancelling the asynchronous operation</param>
        /// <returns>Returns all the Admin Actions based on filter criteria</returns>
        Task<List<AdminActionEntity>> LoadAllAdminActionsAsync(IEnumerable<AdminActionQueryFilterModel> adminActionfilterAttributes, CancellationToken cancellationToken);

        /// <summary>
        /// To retrieve admin actions entities from the database based on retention days parameter.
        /// To extract admin actions for cleanup job.
        /// </summary>
        /// <param name="cancellationToken">For cancelling the asynchronous operation.</param>
        /// <returns>List of Admin Action</returns>
        Task<List<AdminActionEntity>> LoadAllAdminActionsAsync(int retentionPeriodInDays, int retentionPeriodInDaysForFailedOrProcessedActions, int batchSize, CancellationToken cancellationToken);

        /// <summary>
        /// Update the status in dsm.admin_action table
        /// </summary>
        /// <param name="adminActionfilterAttributes">Filter attributes to get the adminactions (Status is mandatory)</param>
        /// <param name="cancellationToken">For cancelling the asynchronous operation</param>
        /// <returns>True/False</returns>
        Task<bool> DeactivateMatchingAdminActionsAsync(IEnumerable<AdminActionQueryFilterModel> adminActionfilterAttributes, CancellationToken cancellationToken);

        /// <summary>
        /// Updates the status of admin actions in the database and returns the updated entities.
        /// </summary>
        /// <param name="adminActionStatusUpdateModels">A list of admin action entities whose status needs to be updated.</param>
        /// <param name="cancellationToken">For cancelling the asynchronous operation</param>
        /// <returns> A list of updated admin action entities.</returns>
        Task<List<AdminActionUpdateStatusResult>> UpdateAdminActionStatusAsync(IEnumerable<AdminActionUpdateStatusModel> adminActionStatusUpdateModels, CancellationToken cancellationToken);

        Task<bool> DeleteAdminActionsAsync(IEnumerable<AdminActionEntity> entities, CancellationToken cancellationToken);

        Task<bool> DeactivateAndSaveAdminActionsAsync(IEnumerable<AdminActionEntity> adminActionEntities, CancellationToken cancellationToken);
    }
}
