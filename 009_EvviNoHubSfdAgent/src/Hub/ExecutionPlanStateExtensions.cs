/*
 * Translates an execution-plan state into the hub API operation state; the five named states map
 * by name and any other value maps to OperationStateType.None.
 */
using EvviNo.Hub.SfdAgent.Deployment;
using EvviNo.Hub.HubApi.Apps;

namespace EvviNo.Hub.SfdAgent.Hub
{
    public static class ExecutionPlanStateExtensions
    {
        public static OperationStateType ToHubApiExecutionState(this ExecutionPlanState executionPlanState)
        {
            switch (executionPlanState)
            {
                case ExecutionPlanState.Unstarted:
                    return OperationStateType.Unstarted;
                case ExecutionPlanState.Suspended:
                    return OperationStateType.Suspended;
                case ExecutionPlanState.Running:
                    return OperationStateType.Running;
                case ExecutionPlanState.Aborted:
                    return OperationStateType.Aborted;
                case ExecutionPlanState.Completed:
                    return OperationStateType.Completed;
                default:
                    // Catches values outside the five named states, such as an undefined cast, so
                    // the method returns None instead of throwing.
                    return OperationStateType.None;
            }
        }
    }
}
