/*
 * Writes one trace line per deployment state, from the first value up to endState, showing what
 * GetState reports for that state within the currentState code. Each line also goes to the plan's
 * deployment logger when an execution plan supplies one.
 */
namespace EvviNo.Hub.SfdAgent.Deployment
{
    using System;
    using EvviNo.Hub.SfdAgent.Diagnostics;

    public static class SfdStateExtensions
    {
        public static void TraceStates(
            this DeploymentState endState,
            string methodName,
            uint currentState,
            Guid? stateId = null,
            Guid? dmId = null,
            IExecutionPlan executionPlan = null)
        {
            // The bound is inclusive, so endState itself is traced.
            for (DeploymentState state = 0; state <= endState; state++)
            {
                Logger.TraceSource.Information($"{(dmId.HasValue && stateId.HasValue ? $"DmId: {dmId}, StateId: {stateId}," : string.Empty)} Code: 0x{currentState:X8}, {state}: {state.GetState(currentState)}", nameof(TraceStates), methodName);

                IDeploymentLogger logger = null;
                if (executionPlan != null)
                {
                    executionPlan.GetService(out logger);
                }

                logger?.Log(0, $"{dmId} - {state}: {state.GetState(currentState)}");
            }
        }
    }
}
