/*
 * Runs a batch of script resource actions one at a time and turns each execution status into a
 * ResourceActionResult. For each action it reads a timeout from the action's properties, awaits
 * the script executor, then maps the returned status. Because each script is awaited before the
 * next starts, scripts never overlap, and the results list has one entry per input action in input
 * order.
 */
using LanvaRen.UEM.DesiredStateManagement.Entity;
using LanvaRen.UEM.DesiredStateManagement.Services.Actions;
using VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using EvviNo.Hub.DeviceManagementResources.Scripts.ScriptExecutor;


namespace EvviNo.Hub.Win32Agent.DSM.ActionAdapters.ScriptAdapters
{
    public class ScriptActionExecutor : IResourceActionExecutor
    {
        /// <summary>
        /// Key in ResourceAction.Properties whose value is parsed as the timeout; the parsed number
        /// goes to ExecuteScriptAsync unchanged.
        /// </summary>
        private const string TimeOutInSeconds = "timeout";
        private readonly IScriptExecutor scriptExecutor;
        private readonly ILogger<ScriptActionExecutor> logger;

        public ScriptActionExecutor(IScriptExecutor scriptExecutor, ILogger<ScriptActionExecutor> logger)
        {
            this.scriptExecutor = scriptExecutor;
            this.logger = logger;
        }

        /// <summary>
        /// An empty batch is logged as an error and returns an empty list rather than throwing;
        /// otherwise each action yields exactly one result.
        /// </summary>
        public async Task<IReadOnlyCollection<ResourceActionResult>> ExecuteAsync(IReadOnlyCollection<ResourceAction> resourceActions, Guid deviceUuid, Guid userUuid, Dictionary<string, string> resourceMetadata)
        {
            if (resourceActions.Count == 0)
            {
                logger.LogError("There are no scripts to run. Resource Actions - {@ResourceActions}", resourceActions);
                return new List<ResourceActionResult>();
            }

            var resourceActionResults = new List<ResourceActionResult>();

            foreach (var resourceAction in resourceActions)
            {
                // The TryParse return value is not checked, so a value such as "abc" leaves
                // scriptTimeout at 0, and 0 is passed on as the timeout.
                int.TryParse(resourceAction.Properties[TimeOutInSeconds], out var scriptTimeout);

                // This is awaited inside the loop, so each script finishes before the next starts;
                // ConfigureAwait(false) lets the rest of the loop continue without the captured
                // context.
                var result = await scriptExecutor.ExecuteScriptAsync(resourceAction.ResourceUuid, scriptTimeout)
                    .ConfigureAwait(false);

                var actionResult = new ResourceActionResult { ResourceAction = resourceAction };

                // ExecutionBlocked maps to BLOCKED and Success to SUCCESS; Unknown and every other
                // status map to FAILED, and only Success sets IsSuccessful to true.
                switch (result.ExecutionStatus)
                {
                    case ExecutionStatus.ExecutionBlocked:
                        logger.LogError("Execution of script {ScriptUuid} is blocked due to the reason : {Reason}", resourceAction.ResourceUuid, result.Errors);
                        actionResult.IsSuccessful = false;
                        actionResult.ActionStatus = ResourceActionStatus.BLOCKED;
                        break;
                    case ExecutionStatus.Unknown:
                        logger.LogError("Execution of script {ScriptUuid} failed due to the reason : {Reason}", resourceAction.ResourceUuid, result.Errors);
                        actionResult.IsSuccessful = false;
                        actionResult.ActionStatus = ResourceActionStatus.FAILED;
                        break;
                    case ExecutionStatus.Success:
                        logger.LogInformation("Execution of script {ScriptUuid} completed with message : {Reason}", resourceAction.ResourceUuid, result.ExecutionStatus.ToString());
                        actionResult.IsSuccessful = true;
                        actionResult.ActionStatus = ResourceActionStatus.SUCCESS;
                        break;
                    default:
                        // Statuses without their own case are logged with a fixed reason instead
                        // of result.Errors.
                        logger.LogError("Execution of script {ScriptUuid} failed due to the reason : {Reason}", resourceAction.ResourceUuid, "Unknown error occurred");
                        actionResult.IsSuccessful = false;
                        actionResult.ActionStatus = ResourceActionStatus.FAILED;
                        break;
                }

                resourceActionResults.Add(actionResult);
            }
            return resourceActionResults;
        }
    }
}
