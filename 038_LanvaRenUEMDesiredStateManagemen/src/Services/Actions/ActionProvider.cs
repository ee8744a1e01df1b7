/*
 * Sits between callers and IActionRepository: each method checks its arguments with EnsureThat
 * guards, maps ActionModel inputs to ActionEntity with the mapper extensions, calls the
 * repository, and maps entity results back to models. The injected repository is the only state,
 * so calls can come in any order. Most methods reject a null or empty input before the repository
 * is reached. FilterAndPurgeDuplicateStaleActionsAsync removes repeated device, tenant and user
 * keys before purging. SaveActionsAsync writes the saved entities' ActionId and ActionUuid back
 * onto the caller's models.
 */
using LanvaRen.UEM.DesiredStateManagement.Entity;
using LanvaRen.UEM.DesiredStateManagement.Entity.Action;
using LanvaRen.UEM.DesiredStateManagement.Entity.ActionsStatus;
using LanvaRen.UEM.DesiredStateManagement.Mapper;
using LanvaRen.UEM.DesiredStateManagement.Repository;
using LanvaRen.UEM.DesiredStateManagement.Utilities;
using EnsureThat;

namespace LanvaRen.UEM.DesiredStateManagement.Services.Actions;

using LanvaRen.UEM.DesiredStateManagement.Entity.AdminActions;

/// <summary>
/// The repository from the primary constructor is captured for the life of the instance and is the
/// only dependency every method delegates to.
/// </summary>
public class ActionProvider(IActionRepository actionRepository) : IActionProvider
{
    #region Implementation of IActionProvider

    // Method to retrieve the ActionRecord from database based on the criteria provided.
    public async Task<List<ActionModel>> LoadAllActionsAsync(IEnumerable<QueryFilterAttributeModel> actionFilterAttributes, CancellationToken cancellationToken)
    {
       Ensure.That(actionFilterAttributes).IsNotNull();
       // The null check runs first so a null argument and an empty one fail separately, and this
       // message names the filter type so failures can be told apart from the resource-attribute
       // overload.
       CollectionEnsureHelper.EnsureThatHasItems(actionFilterAttributes, nameof(actionFilterAttributes), options => options.WithMessage("LoadAllAsync : Received empty QueryFilterAttributeModel"));

       List<ActionEntity> actions = await actionRepository.LoadAllAsync(actionFilterAttributes, cancellationToken).ConfigureAwait(false);
       return actions.ToActionModels();
    }

    // Method to retrieve the ActionRecord from database based on the criteria provided.
    public async Task<List<ActionModel>> LoadAllActionsAsync(IEnumerable<QueryFilterWithResourceAttributeModel> actionFilterAttributes, CancellationToken cancellationToken)
    {
        Ensure.That(actionFilterAttributes).IsNotNull();
        // Same null-then-items order as the other filter overload; only the filter type and the
        // repository overload it reaches differ.
        CollectionEnsureHelper.EnsureThatHasItems(actionFilterAttributes, nameof(actionFilterAttributes), options => options.WithMessage("LoadAllAsync : Received empty QueryFilterWithResourceAttributeModel"));

        List<ActionEntity> actions = await actionRepository.LoadAllAsync(actionFilterAttributes, cancellationToken).ConfigureAwait(false);
        return actions.ToActionModels();
    }

    // Method to load the ActionRecord based on provided device uuid collection
    public async Task<List<ActionModel>> LoadAllActionsAsync(IEnumerable<Guid> deviceUuids, CancellationToken cancellationToken)
    {
        Ensure.That(deviceUuids).IsNotNull();
        CollectionEnsureHelper.EnsureThatHasValueItems(deviceUuids, nameof(deviceUuids), options => options.WithMessage("LoadAllActionsAsync : Received empty collection of deviceUuids"));

        List<ActionEntity> actions = await actionRepository.LoadAllActionsAsync(deviceUuids, cancellationToken).ConfigureAwait(false);
        return actions.ToActionModels();
    }

    // Method to retrieve the ActionRecord from database based on the criteria provided.
    public async Task<List<ActionModel>> LoadAllActionsAsync(string actionType, string metaData, IEnumerable<Guid> deviceUuids, CancellationToken cancellationToken)
    {
        Ensure.That(deviceUuids).IsNotNull();
        Ensure.That(actionType).IsNotNull();
        Ensure.That(metaData).IsNotNull();
        // actionType and metaData are only checked for null, so empty strings reach the repository
        // unchanged.
        CollectionEnsureHelper.EnsureThatHasValueItems(deviceUuids, nameof(deviceUuids), options => options.WithMessage("LoadAllActionsAsync : Received empty collection of deviceUuids"));

        List<ActionEntity> actions = await actionRepository.LoadAllActionsAsync(actionType, metaData, deviceUuids, cancellationToken).ConfigureAwait(false);
        return actions.ToActionModels();
    }

    /// <summary>
    /// Each of the three limits must be strictly positive; zero or a negative value throws before
    /// any repository call.
    /// </summary>
    public async Task<List<ActionModel>> LoadAllActionsAsync(int retentionPeriodInDays, int retentionPeriodInDaysForFailedOrProcessedActions, int batchSize, CancellationToken cancellationToken)
    {
        Ensure.That(retentionPeriodInDays).IsGt(0);
        Ensure.That(retentionPeriodInDaysForFailedOrProcessedActions).IsGt(0);
        Ensure.That(batchSize).IsGt(0);

        List<ActionEntity> actions = await actionRepository.LoadAllActionsAsync(retentionPeriodInDays, retentionPeriodInDaysForFailedOrProcessedActions, batchSize, cancellationToken).ConfigureAwait(false);
        return actions.ToActionModels();
    }

    // Method to delete the action based on the criteria provided.
    public async Task<int> FilterAndPurgeDuplicateStaleActionsAsync(IEnumerable<QueryFilterAttributeModel> queryFilterAttributes, CancellationToken cancellationToken)
    {
        Ensure.That(queryFilterAttributes).IsNotNull();
        CollectionEnsureHelper.EnsureThatHasItems(queryFilterAttributes, nameof(queryFilterAttributes), options => options.WithMessage("FilterAndPurgeDuplicateStaleActionsAsync : Received empty QueryFilterAttributeModel"));

        // Keeps the first filter seen for each (DeviceUuid, TenantUuid, UserUuid) key, in input
        // order; later filters with the same key are dropped even if their other fields differ.
        List<QueryFilterAttributeModel> filteredDuplicateAttributes = [];
        HashSet<(Guid DeviceUuid, Guid TenantUuid, Guid UserUuid)> seenKeys = [];

        foreach (QueryFilterAttributeModel model in queryFilterAttributes)
        {
            // HashSet.Add returns false for a key already present. For example, filters
            // A(d1,t1,u1), B(d1,t1,u1) and C(d2,t1,u1) leave only A and C.
            if (seenKeys.Add((model.DeviceUuid, model.TenantUuid, model.UserUuid)))
            {
                filteredDuplicateAttributes.Add(model);
            }
        }

        // Returns the repository's count as is; this method does not check or adjust it.
        return await actionRepository.PurgeDuplicateStaleActionsAsync(filteredDuplicateAttributes, cancellationToken).ConfigureAwait(false);
    }

    // Method to save the actions.
    public async Task<bool> SaveActionsAsync(IEnumerable<ActionModel> actions, CancellationToken cancellationToken)
    {
        Ensure.That(actions).IsNotNull();
        CollectionEnsureHelper.EnsureThatHasItems(actions, nameof(actions), options => options.WithMessage("Save action : Received empty action collection"));

        // The mapped entity list is kept because it is both what gets saved and where the
        // generated ids are read from afterwards.
        List<ActionEntity> actionEntities = actions.ToActionEntities();
        bool result = await actionRepository.SaveAsync(actionEntities, cancellationToken).ConfigureAwait(false);
        // Ids are written back after the save, whatever result the repository returned, so a false
        // result still leaves each model holding whatever ids its matching entity has.
        foreach (ActionModel action in actions)
        {
            // Non-admin actions are matched through ResourceActionHelper plus a case-insensitive
            // ActionType and Source comparison; admin actions use user, device and type only.
            if (action.ActionCategory != ActionCategory.ADMIN_ACTION)
            {
                // A null Source is compared as an empty string, so a model with Source null
                // matches an entity with Source "". The first matching entity wins.
                var (genActionId, genActionUuid) = actionEntities.Where(x =>
                    ResourceActionHelper.MatchExistingActionModel(action, x) &&
                    string.Equals(x.ActionType, action.ActionType, StringComparison.OrdinalIgnoreCase)
                    && string.Equals(x.Source ?? string.Empty, action.Source ?? string.Empty, StringComparison.OrdinalIgnoreCase))
                   .Select(x => (x.ActionId, x.ActionUuid)).FirstOrDefault();
                action.ActionId = genActionId;
                action.ActionUuid = genActionUuid;
            }
            else
            {
                // When no entity matches, FirstOrDefault yields a default tuple, and the model's
                // ActionId and ActionUuid are overwritten with default values.
                var (genActionId, genActionUuid) = actionEntities.Where(x => x.UserUuid == action.UserUuid && x.DeviceUuid == action.DeviceUuid
                    && string.Equals(x.ActionType, action.ActionType, StringComparison.OrdinalIgnoreCase))
                    .Select(x => (x.ActionId, x.ActionUuid)).FirstOrDefault();
                action.ActionId = genActionId;
                action.ActionUuid = genActionUuid;
            }
        }
        return result;
    }

    // Method to update the actions.
    public async Task<bool> UpdateAsync(IEnumerable<ActionModel> actions, CancellationToken cancellationToken)
    {
        Ensure.That(actions).IsNotNull();
        CollectionEnsureHelper.EnsureThatHasItems(actions, nameof(actions), options => options.WithMessage("Update action : Received empty action collection."));

        // This method, UpdateActionAsync and UpdateActionStatusAsync differ only in which
        // repository method receives the mapped entities.
        List<ActionEntity> actionEntities = actions.ToActionEntities();

        return await actionRepository.UpdateAsync(actionEntities, cancellationToken).ConfigureAwait(false);
    }

    // Method to update the actions.
    public async Task<bool> UpdateActionAsync(IEnumerable<ActionModel> actions, CancellationToken cancellationToken)
    {
        Ensure.That(actions).IsNotNull();
        CollectionEnsureHelper.EnsureThatHasItems(actions, nameof(actions), options => options.WithMessage("Update action : Received empty action collection"));

        List<ActionEntity> actionEntities = actions.ToActionEntities();

        return await actionRepository.UpdateActionAsync(actionEntities, cancellationToken).ConfigureAwait(false);
    }

    // Method to update the status of the actions.
    public async Task<bool> UpdateActionStatusAsync(IEnumerable<ActionModel> actions, CancellationToken cancellationToken)
    {
        Ensure.That(actions).IsNotNull();
        CollectionEnsureHelper.EnsureThatHasItems(actions, nameof(actions), options => options.WithMessage("Update action status : Received empty action collection"));

        List<ActionEntity> actionEntities = actions.ToActionEntities();

        return await actionRepository.UpdateActionStatusAsync(actionEntities, cancellationToken).ConfigureAwait(false);
    }

    public async Task<bool> UpdateActionAndActionStatusAsync(IEnumerable<ActionModel> actionsToBeUpdated, IEnumerable<ActionStatusEntity> actionStatusesToBeUpdated, CancellationToken cancellationToken)
    {
        Ensure.That(actionsToBeUpdated).IsNotNull();
        Ensure.That(actionStatusesToBeUpdated).IsNotNull();

        // Only throws when both collections are empty; either one may be empty on its own.
        if (!actionsToBeUpdated.Any() && !actionStatusesToBeUpdated.Any())
        {
            throw Ensure.ExceptionFactory.ArgumentException(ExceptionMessages.Collections_HasItemsFailed, $"{nameof(actionsToBeUpdated)} & {nameof(actionStatusesToBeUpdated)}", options => options.WithMessage("UpdateActionAndActionStatusAsync : Received empty action and action status collection"));
        }

        // An empty list is passed, not null, when there are no actions, so the repository always
        // receives a non-null action collection alongside the statuses.
        List<ActionEntity> actionEntities = [];
        if (actionsToBeUpdated.Any())
        {
            actionEntities.AddRange(actionsToBeUpdated.ToActionEntities());
        }

        return await actionRepository.UpdateActionAndActionStatusAsync(actionEntities, actionStatusesToBeUpdated, cancellationToken).ConfigureAwait(false);
    }

    public async Task<(IEnumerable<ActionStatusUpdateResult>, IEnumerable<AdminActionUpdateStatusResult>)> UpdateActionsStatusV2Async(Guid tenantUuid, ActionStatusUpdateRequest request, CancellationToken cancellationToken)
    {
      // The request is checked for null before its ActionStatuses are read; tenantUuid is not
      // validated here.
      Ensure.That(request).IsNotNull();
      CollectionEnsureHelper.EnsureThatHasItems(request.ActionStatuses, nameof(request.ActionStatuses), options => options.WithMessage("UpdateActionsStatusV2Async : Received empty Actions statuses to be updated"));

      // The two result sequences from the repository are returned as they are, in the same order.
      var (updateResults, adminActionUpdateResults) = await actionRepository.UpdateActionsStatusV2Async(tenantUuid, request, cancellationToken).ConfigureAwait(false);

      return (updateResults, adminActionUpdateResults);
    }

    public async Task<IEnumerable<ActionStatusUpdateResult>> UpdateActionsStatusV2ByCriteriaAsync(Guid tenantUuid, BulkActionStatusUpdateRequest request, CancellationToken cancellationToken)
    {
      // Only the request itself is checked; unlike the other update methods, no content of the
      // request is required to be non-empty here.
      Ensure.That(request).IsNotNull();

      IEnumerable<ActionStatusUpdateResult> updateResults = await actionRepository.UpdateActionsStatusV2ByCriteriaAsync(tenantUuid, request, cancellationToken).ConfigureAwait(false);

      return updateResults;
    }

    // Method to delete the action based on the criteria provided.
    public async Task<bool> DeleteActionsAsync(IEnumerable<ActionModel> actions, CancellationToken cancellationToken)
    {
       Ensure.That(actions).IsNotNull();
       CollectionEnsureHelper.EnsureThatHasItems(actions, nameof(actions), options => options.WithMessage("DeleteAsync : Received empty action collection."));

       List<ActionEntity> actionEntities = actions.ToActionEntities();

       return await actionRepository.DeleteAsync(actionEntities, cancellationToken).ConfigureAwait(false);
    }

    // Method to query actions by multiple filter criteria
    public async Task<List<UnifiedActionModel>> QueryActionsByFilterCriteriaAsync(IEnumerable<ActionsQueryRequest> actionQueries, Guid tenantUuid, CancellationToken cancellationToken)
    {
        Ensure.That(actionQueries, "actionQueries").IsNotNull();
        // A default (all-zero) tenant Guid is rejected before the query list is built.
        Ensure.That(tenantUuid, "tenantUuid").IsNotDefault();

        // Materializing once lets the emptiness check and the repository call share one
        // enumeration of the input.
        List<ActionsQueryRequest> queryList = actionQueries.ToList();
        // An empty query list returns a new empty result without reaching the repository, unlike
        // most other methods here, which throw on empty input.
        if (!queryList.Any())
        {
            return new List<UnifiedActionModel>();
        }

        List<UnifiedActionEntity> actions = await actionRepository.QueryActionsByFilterCriteriaAsync(queryList, tenantUuid, cancellationToken).ConfigureAwait(false);
        return actions.ToUnifiedActionModels();
    }

    #endregion
}
