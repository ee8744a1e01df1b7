/*
 * Runs and then discards the resource actions stored for one workflow. ProcessAsync loads them by
 * workflow UUID and executes each one's Action through the deploy command executor, one after
 * another. It then deletes the stored set and returns true.
 */
using VELVEREN.Win32.Utilities.ProcessStartHelper;
using Common = EvviNo.Hub.Win32Agent.Common;
using Core.Provider;
using System;
using System.Threading.Tasks;

namespace EvviNo.Hub.Win32Agent.DSM.ActionAdapters.WorkflowAdapters
{
    public class WorkflowResourceActionHelper : IWorkflowResourceActionHelper
    {
        private readonly IWorkflowResourceActionProvider workflowResourceActionProvider;
        private readonly IDeployCommandExecutor deployCommandExecutor;

        public WorkflowResourceActionHelper(IWorkflowResourceActionProvider workflowResourceActionProvider, IDeployCommandExecutor deployCommandExecutor)
        {
            this.workflowResourceActionProvider = workflowResourceActionProvider;
            this.deployCommandExecutor = deployCommandExecutor;
        }

        public async Task<bool> ProcessAsync(Guid workflowUuid)
        {
            var resourceActions = await workflowResourceActionProvider.GetAllResourceActionsAsync(workflowUuid);

            foreach (var resourceAction in resourceActions)
            {
                // If an execution throws, the delete below is never reached and the stored actions
                // remain.
                await deployCommandExecutor.ExecuteProcessAsync(resourceAction.Action).ConfigureAwait(false);
            }

            await workflowResourceActionProvider.DeleteResourceActionsAsync(workflowUuid);

            // Every path that returns gives true; the outcomes of the executed commands are not
            // inspected.
            return true;
        }
    }
}
