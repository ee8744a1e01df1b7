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
                case ExecutionPlanState.Started:
                    return OperationStateType.Started;
                case ExecutionPlanState.Paused:
                    return OperationStateType.Paused;
                case ExecutionPlanState.Completed:
                    return OperationStateType.Completed;
                case ExecutionPlanState.Error:
                    return OperationStateType.Error;
                case ExecutionPlanState.Cancelled:
                    return OperationStateType.Cancelled;
                default:
                    return OperationStateType.Unknown;
            }
        }
    }
}
