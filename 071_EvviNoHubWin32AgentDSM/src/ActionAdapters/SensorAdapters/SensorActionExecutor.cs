/*
 * Runs sensor resource actions one at a time and maps each sensor execution status to a
 * ResourceActionResult. Each action carries a version id in its properties. If that id is not a
 * valid Guid, the action is marked FAILED without calling the sensor executor. Results come back
 * one per input action in input order. An empty batch is logged as an error and returns an empty
 * list.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using LanvaRen.UEM.DesiredStateManagement.Entity;
using LanvaRen.UEM.DesiredStateManagement.Services.Actions;
using VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.Win32Agent.Workflow.RunSensorProvider;

namespace EvviNo.Hub.Win32Agent.DSM.ActionAdapters.SensorAdapters
{
    public class SensorActionExecutor : IResourceActionExecutor
    {
        /// <summary>
        /// Properties key whose value must parse as a Guid identifying the sensor version to run.
        /// </summary>
        private const string VersionIdentifier = "version_identifier";
        private readonly IExecuteSensor sensorExecutor;
        private readonly ILogger<SensorActionExecutor> logger;

        public SensorActionExecutor(IExecuteSensor sensorExecutor, ILogger<SensorActionExecutor> logger)
        {
            this.sensorExecutor = sensorExecutor;
            this.logger = logger;
        }

        public async Task<IReadOnlyCollection<ResourceActionResult>> ExecuteAsync(IReadOnlyCollection<ResourceAction> resourceActions, Guid deviceUuid, Guid userUuid, Dictionary<string, string> resourceMetadata)
        {
            if (resourceActions.Count == 0)
            {
                logger.LogError("There are no sensors to run. Resource Actions - {@ResourceActions}", resourceActions);
                return new List<ResourceActionResult>();
            }

            var resourceActionResults = new List<ResourceActionResult>();

            foreach (var resourceAction in resourceActions)
            {
                var actionResult = new ResourceActionResult { ResourceAction = resourceAction };
                // Only text that Guid.TryParse accepts reaches the executor; anything else goes to
                // the else branch.
                if (Guid.TryParse(resourceAction.Properties[VersionIdentifier], out var versionUuid))
                {
                    // This is awaited without ConfigureAwait, so the loop resumes on the captured
                    // context if one exists; sensors run one after another.
                    var result = await sensorExecutor.ExecuteSensorAsync(resourceAction.ResourceUuid, versionUuid);
                    // There is no blocked outcome here: Success maps to SUCCESS, while Unknown and
                    // every other status map to FAILED.
                    switch (result.Status)
                    {
                        case ExecutionStatus.Unknown:
                            logger.LogError("Execution of sensor {SensorUuid} failed due to the reason : {Reason}", resourceAction.ResourceUuid, result.Reason);
                            actionResult.IsSuccessful = false;
                            actionResult.ActionStatus = ResourceActionStatus.FAILED;
                            break;
                        case ExecutionStatus.Success:
                            logger.LogInformation("Execution of sensor {SensorUuid} completed with message : {Reason}", resourceAction.ResourceUuid, result.Status.ToString());
                            actionResult.IsSuccessful = true;
                            actionResult.ActionStatus = ResourceActionStatus.SUCCESS;
                            break;
                        default:
                            // Statuses without their own case are logged with a fixed reason
                            // instead of result.Reason.
                            logger.LogError("Execution of sensor {SensorUuid} failed due to the reason : {Reason}", resourceAction.ResourceUuid, "Unknown error occurred");
                            actionResult.IsSuccessful = false;
                            actionResult.ActionStatus = ResourceActionStatus.FAILED;
                            break;
                    }
                }
                else
                {
                    // A fixed reason is used here because no sensor result exists when the version
                    // id fails to parse.
                    logger.LogError("Execution of sensor {SensorUuid} failed due to the reason : {Reason}", resourceAction.ResourceUuid, "Invalid version identifier");
                    actionResult.IsSuccessful = false;
                    actionResult.ActionStatus = ResourceActionStatus.FAILED;
                }

                resourceActionResults.Add(actionResult);
            }
            return resourceActionResults;
        }
    }
}
