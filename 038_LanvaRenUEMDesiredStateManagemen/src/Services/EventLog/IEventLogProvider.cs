using LanvaRen.UEM.DesiredStateManagement.Entity;
using LanvaRen.UEM.DesiredStateManagement.Entity.Action;
using LanvaRen.UEM.DesiredStateManagement.Entity.AdminActions;
using LanvaRen.UEM.DesiredStateManagement.Entity.DeviceState;

namespace LanvaRen.UEM.DesiredStateManagement.Services.EventLog
{
    public interface IEventLogProvider
    {
        /// <summary>
        /// Builds and publishes an action updated event
        /// </summary>
        /// <param name="actionsToBeUpdated">A list of actions to be updated. Returns a tuple consisting of new and old action models. Must call FindDirtyActions to have the created_date attribute populated when logging</param>
        /// <param name="deviceStates">List of the devices of which the action is
        /// targeted on</param>
        Task BuildAndPublishActionUpdatedEventAsync(
            IReadOnlyList<(ActionModel newActionModel, ActionModel oldActionModel)> actionsToBeUpdated,
            IReadOnlyList<DeviceStateEntity> deviceStates,
            CancellationToken cancellationToken
        );

        /// <summary>
        /// Builds and publishes an action add event
        /// </summary>
        /// <param name="addedActionModels">A list of new actions to be added</param>
        /// <param name="deviceStates">List of the devices of which the action is targeted on</param>
        Task BuildAndPublishActionCreateEventAsync(
            IReadOnlyList<ActionModel> addedActionModels,
            IReadOnlyList<DeviceStateEntity> deviceStates,
            CancellationToken cancellationToken
        );

        /// <summary>
        /// Builds and publishes an admin action add event
        /// </summary>
        /// <param name="addedActionModels">A list of new admin actions to be added</param>
        /// <param name="deviceStates">List of the devices of which the admin action is targeted on</param>
        Task BuildAndPublishAdminActionCreateEventAsync(
            IReadOnlyList<AdminActionModel> addedActionModels,
            IReadOnlyList<DeviceStateEntity> deviceStates,
            CancellationToken cancellationToken
        );

        /// <summary>
        /// Builds and publishes an action delete event
        /// </summary>
        /// <param name="deletedActionModels">A list of new actions to be deleted</param>
        /// <param name="deviceStates">List of the devices of which the action is targeted on</param>
        /// <param name="actionStatusReason"> the status reason.</param>
        Task BuildAndPublishActionDeleteEventAsync(
            IReadOnlyList<ActionModel> deletedActionModels,
            IReadOnlyList<DeviceStateEntity> deviceStates,
            ActionStatusReason actionStatusReason,
            CancellationToken cancellationToken
        );

        /// <summary>
        /// Builds and publishes action status updated event
        /// </summary>
        /// <param name="modifiedActions">A list of modified actions</param>
        /// <param name="deviceStates">List of the devices of which the action is targeted on</param>
        /// <param name="existingActionsMap">Local action models map</param>
        Task BuildAndPublishActionStatusUpdatedEventAsync(
            IReadOnlyList<ActionModel> modifiedActions,
            IReadOnlyList<DeviceStateEntity> deviceStates,
            Dictionary<Guid, ActionModel> existingActionsMap,
            CancellationToken cancellationToken
        );

        /// <summary>
        /// Builds and publishes an admin action update event
        /// </summary>
        /// <param name="adminActionUpdateStatusResults">A list of admin action update status result</param>
        /// <param name="deviceStates">List of the devices the updates are for</param>
        Task BuildAndPublishAdminActionUpdateEventAsync(
            IReadOnlyList<AdminActionUpdateStatusResult> adminActionUpdateStatusResults,
            IReadOnlyList<DeviceStateEntity> deviceStates,
            CancellationToken cancellationToken
        );
    }
}
