using LanvaRen.UEM.DesiredStateManagement.Entity.Action;
using LanvaRen.UEM.DesiredStateManagement.Entity.AdminActions;
using LanvaRen.UEM.DesiredStateManagement.Entity.DeviceState;
using LanvaRen.UEM.SchemaRegistry.V1.Uem;

namespace LanvaRen.UEM.DesiredStateManagement.Services.EventLog
{
    public interface IDsmEventLogBuilder
    {
        /// <summary>
        /// Builds event logs to record the updating of action models
        /// </summary>
        /// <param name="actionModels">A list of tuples denoting the old action model and its corresponding updated action model</param>
        /// <param name="deviceStates">List of the devices the actions are on</param>
        (List<LanvaRen.UEM.SchemaRegistry.V1.Uem.EventLog>, List<string>) BuildActionUpdatedEvent(
            IReadOnlyList<(ActionModel, ActionModel)> actionModels, IReadOnlyList<DeviceStateEntity> deviceStates);

        /// <summary>
        /// Builds event logs to record the addition of action models
        /// </summary>
        /// <param name="actionModels">A list of new action models</param>
        /// <param name="deviceStates">List of the devices the actions are on</param>
        (List<LanvaRen.UEM.SchemaRegistry.V1.Uem.EventLog>, List<string>) BuildActionEvent(IReadOnlyList<ActionModel> actionModels, IReadOnlyList<DeviceStateEntity> deviceStates, EventLogOperationType eventLogType);

        (List<LanvaRen.UEM.SchemaRegistry.V1.Uem.EventLog>, List<string>) BuildActionStatusUpdatedEvent(
            IReadOnlyList<ActionModel> modifiedActions, IReadOnlyList<DeviceStateEntity> deviceStates,
            Dictionary<Guid, ActionModel> existingActionsMap);

        /// <summary>
        /// Builds event logs to record the addition of admin actions from batch API
        /// </summary>
        /// <param name="actionModels">List of admin action models</param>
        /// <param name="deviceStates">List of the devices the admin actions are on</param>
        (List<LanvaRen.UEM.SchemaRegistry.V1.Uem.EventLog>, List<string>) BuildAdminActionEvent(
            IReadOnlyList<AdminActionModel> actionModels, IReadOnlyList<DeviceStateEntity> deviceStates);

        /// <summary>
        /// Builds event logs to record the update of admin action results from batch API
        /// </summary>
        /// <param name="adminActionUpdateStatusResults">List of admin actions update status result</param>
        /// <param name="deviceStates">List of the devices the admin action updates are for</param>
        (List<LanvaRen.UEM.SchemaRegistry.V1.Uem.EventLog>, List<string>) BuildUpdateAdminActionEvent(
            IReadOnlyList<AdminActionUpdateStatusResult> adminActionUpdateStatusResults, IReadOnlyList<DeviceStateEntity> deviceStates);
    }
}
