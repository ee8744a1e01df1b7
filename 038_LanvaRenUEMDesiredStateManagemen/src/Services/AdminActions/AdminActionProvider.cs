/*
 * Validates admin action requests and forwards them to an admin action repository, converting
 * models to entities or query filter models on the way in and entities back to models on the way
 * out. Each operation checks its arguments with EnsureThat, then makes exactly one repository call
 * and returns that call's result unchanged. Loading for a device builds one active filter,
 * optionally narrowed by status, while deactivation builds one active filter per incoming model.
 * The injected repository is the only state held.
 */
using LanvaRen.UEM.DesiredStateManagement.Entity;
using LanvaRen.UEM.DesiredStateManagement.Entity.AdminActions;
using LanvaRen.UEM.DesiredStateManagement.Mapper;
using LanvaRen.UEM.DesiredStateManagement.Repository;
using LanvaRen.UEM.DesiredStateManagement.Services.Actions;
using LanvaRen.UEM.DesiredStateManagement.Utilities;
using EnsureThat;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace LanvaRen.UEM.DesiredStateManagement.Services.AdminActions
{
    public class AdminActionProvider : IAdminActionProvider
    {
        private readonly IAdminActionRepository adminActionRepository;

        public AdminActionProvider(IAdminActionRepository adminActionRepository)
        {
            this.adminActionRepository = adminActionRepository;
        }

        public async Task<bool> SaveAdminActionsAsync(IEnumerable<AdminActionModel> adminActionModels, CancellationToken cancellationToken)
        {
            Ensure.That(adminActionModels).IsNotNull();
            // Both null and empty inputs are rejected before conversion, so the repository never
            // receives an empty save batch.
            adminActionModels.EnsureThatHasItems("adminActionModels", options => options.WithMessage("LoadAllAsync : Received empty AdminActionModels"));
            var saveModels = adminActionModels.ToAdminActionEntities();
            var isActionsSaved = await adminActionRepository.SaveAdminActionsAsync(saveModels, cancellationToken).ConfigureAwait(false);
            return isActionsSaved;
        }

        public async Task<List<AdminActionModel>> LoadAllAdminActionsAsync(Guid deviceUuid, Guid tenantUuid, Guid userUuid, CancellationToken cancellationToken, ActionStatus? status = null)
        {
            Ensure.That(deviceUuid).IsNotEmpty();
            Ensure.That(tenantUuid).IsNotEmpty();
            Ensure.That(userUuid).IsNotEmpty();
            // The device, tenant and user ids go into a single filter with IsActive set, so the
            // query asks for active actions matching all three ids together.
            var queryFilterModel = new AdminActionQueryFilterModel
            {
                UserUuid = userUuid,
                DeviceUuid = deviceUuid,
                TenantUuid = tenantUuid,
                IsActive = true
            };
            if (status.HasValue)
            {
                // Status is carried as the enum member's name string; when no status is given the
                // field stays unset, so the filter does not narrow by status.
                queryFilterModel.Status = status.Value.ToString();
            }
            // The repository accepts a list of filters, so the single filter is wrapped in a
            // one-element list.
            var adminActionEntities = await adminActionRepository.LoadAllAdminActionsAsync(new List<AdminActionQueryFilterModel> { queryFilterModel }, cancellationToken).ConfigureAwait(false);
            var adminActionModels = adminActionEntities.ToAdminActionModels();
            return adminActionModels;
        }

        public async Task<List<AdminActionModel>> LoadAllAdminActionsAsync(int retentionPeriodInDays, int retentionPeriodInDaysForFailedOrProcessedActions, int batchSize, CancellationToken cancellationToken)
        {
            // Each of the two retention periods and the batch size must be at least 1; a value of
            // 0 or below throws before any repository call, and valid values are passed through
            // unchanged.
            Ensure.That(retentionPeriodInDays).IsGt(0);
            Ensure.That(retentionPeriodInDaysForFailedOrProcessedActions).IsGt(0);
            Ensure.That(batchSize).IsGt(0);
            var adminActionEntities = await adminActionRepository.LoadAllAdminActionsAsync(retentionPeriodInDays, retentionPeriodInDaysForFailedOrProcessedActions, batchSize, cancellationToken).ConfigureAwait(false);
            var adminActionModels = adminActionEntities.ToAdminActionModels();

            return adminActionModels;
        }

        public async Task<bool> DeactivateMatchingAdminActionsAsync(IEnumerable<AdminActionModel> adminActionModels, CancellationToken cancellationToken)
        {
            Ensure.That(adminActionModels).IsNotNull();
            adminActionModels.EnsureThatHasItems("adminActionModels", options => options.WithMessage("LoadAllAsync : Received empty AdminActionModels"));
            // One active filter is built per model, keyed on user, device, tenant, the action
            // type's description string and the metadata hash. ToList materializes the filters
            // before the repository call, so the source sequence is not enumerated again there.
            var queryModels = adminActionModels.Select(e => new AdminActionQueryFilterModel
            {
                UserUuid = e.UserUuid,
                DeviceUuid = e.DeviceUuid,
                TenantUuid = e.TenantUuid,
                ActionType = e.ActionType.ToDescriptionString(),
                MetadataHash = e.MetadataHash,
                IsActive = true
            }).ToList();

            var areActionsDeactivated = await adminActionRepository.DeactivateMatchingAdminActionsAsync(queryModels, cancellationToken).ConfigureAwait(false);
            return areActionsDeactivated;
        }

        public async Task<bool> DeleteAdminActionsAsync(IEnumerable<AdminActionModel> adminActions, CancellationToken cancellationToken)
        {
            Ensure.That(adminActions).IsNotNull();
            // Empty deletes are refused here, as with saves; conversion to entities happens inline
            // in the repository call.
            adminActions.EnsureThatHasItems("adminActions", options => options.WithMessage("DeleteAsync : Received empty action collection."));
            var result = await adminActionRepository.DeleteAdminActionsAsync(adminActions.ToAdminActionEntities(), cancellationToken).ConfigureAwait(false);
            return result;
        }

        /// <summary>
        /// This method is not async and returns the repository's task directly, so validation
        /// failures throw synchronously to the caller instead of surfacing through the returned
        /// task.
        /// </summary>
        public Task<List<AdminActionUpdateStatusResult>> UpdateAdminActionStatusAsync(List<AdminActionUpdateStatusModel> adminActionUpdateStatusModels, CancellationToken cancellationToken)
        {
            Ensure.That(adminActionUpdateStatusModels).IsNotNull();
            adminActionUpdateStatusModels.EnsureThatHasItems("adminActionUpdateStatusModels", options => options.WithMessage("UpdateActionStatus : Received empty Admin Actions to be updated"));
            return adminActionRepository.UpdateAdminActionStatusAsync(adminActionUpdateStatusModels, cancellationToken);
        }

        public async Task<bool> DeactivateAndSaveAdminActionsAsync(IEnumerable<AdminActionModel> adminActions, CancellationToken cancellationToken)
        {
            Ensure.That(adminActions).IsNotNull();
            adminActions.EnsureThatHasItems("adminActions", options => options.WithMessage("DeactivateAndSaveAsync : Received empty AdminActionModels"));
            // Deactivation and saving are delegated together in a single repository call rather
            // than combined here from separate deactivate and save calls.
            var adminActionEntities = adminActions.ToAdminActionEntities();
            var isActionsSaved = await adminActionRepository.DeactivateAndSaveAdminActionsAsync(adminActionEntities, cancellationToken).ConfigureAwait(false);
            return isActionsSaved;
        }
    }
}
