/*
 * Implements the admin action provider as a single shared instance that does nothing. Each method
 * finishes at once without storing or reading anything. Write-style methods report success with
 * true, and load and update methods return new empty lists. Because
 * DeactivateAndSaveAdminActionsAsync returns true, AdminActionService still publishes its create
 * event when this provider is in use.
 */
using LanvaRen.UEM.DesiredStateManagement.Entity;
using LanvaRen.UEM.DesiredStateManagement.Entity.AdminActions;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace LanvaRen.UEM.DesiredStateManagement.Services.Actions
{
    public class NullAdminActionProvider : IAdminActionProvider
    {
        /// <summary>
        /// The private constructor makes this property the only way to get an instance; the class
        /// holds no state, so one instance can be shared.
        /// </summary>
        public static NullAdminActionProvider Instance { get; } = new NullAdminActionProvider();

        private NullAdminActionProvider()
        {
        }

        public Task<bool> DeactivateMatchingAdminActionsAsync(IEnumerable<AdminActionModel> adminActionModels, CancellationToken cancellationToken)
        {
            return Task.FromResult(true);
        }

        public Task<List<AdminActionModel>> LoadAllAdminActionsAsync(Guid deviceUuid, Guid tenantUuid, Guid userUuid, CancellationToken cancellationToken, ActionStatus? status = null)
        {
            // Each call builds a new list, so a caller that changes the result does not affect
            // other callers.
            return Task.FromResult(new List<AdminActionModel>());
        }

        /// <summary>
        /// Retention and batch arguments are ignored; the result is always empty.
        /// </summary>
        public Task<List<AdminActionModel>> LoadAllAdminActionsAsync(int retentionPeriodInDays, int retentionPeriodInDaysForFailedOrProcessedActions, int batchSize, CancellationToken cancellationToken)
        {
            return Task.FromResult(new List<AdminActionModel>());
        }

        public Task<bool> SaveAdminActionsAsync(IEnumerable<AdminActionModel> adminActionModels, CancellationToken cancellationToken)
        {
            return Task.FromResult(true);
        }

        public Task<bool> DeleteAdminActionsAsync(IEnumerable<AdminActionModel> adminActions, CancellationToken cancellationToken)
        {
            return Task.FromResult(true);
        }

        public Task<List<AdminActionUpdateStatusResult>> UpdateAdminActionStatusAsync(List<AdminActionUpdateStatusModel> adminActionUpdateStatusModels, CancellationToken cancellationToken)
        {
            // No status updates are made, so there are no per-item results to report.
            return Task.FromResult(new List<AdminActionUpdateStatusResult>());
        }

        public Task<bool> DeactivateAndSaveAdminActionsAsync(IEnumerable<AdminActionModel> adminActions, CancellationToken cancellationToken)
        {
            return Task.FromResult(true);
        }
    }
}
