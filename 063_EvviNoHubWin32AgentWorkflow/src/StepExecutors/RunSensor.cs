/*
 * Runs the sensor named by Parameter through IExecuteSensor and turns its status into a workflow
 * step result. A failed run is logged as an error yet still lets the workflow move on with Next,
 * as a success does. Any other status fails the step with AgentStepExecutionFailed and passes the
 * executor's reason as execution logs.
 */
using LanvaRen.UEM.WorkflowEngine;
using LanvaRen.UEM.WorkflowEngine.Attributes;
using LanvaRen.UEM.WorkflowEngine.Entity;
using LanvaRen.UEM.WorkflowEngine.Enums;
using LanvaRen.UEM.WorkflowEngine.Extensions;
using LanvaRen.UEM.WorkflowEngine.Interfaces;
using VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json.Linq;
using System.Threading.Tasks;
using EvviNo.Hub.Win32Agent.Workflow.Entities;
using EvviNo.Hub.Win32Agent.Workflow.RunSensorProvider;

namespace EvviNo.Hub.Win32Agent.Workflow.StepExecutors
{
    public class RunSensor : IStepExecutor
    {
        private readonly IExecuteSensor sensorExecutor;
        private readonly ILogger<RunSensor> logger;

        /// <summary>
        /// Must be assigned before ExecuteAsync runs, since SensorUUid and VersionUUid are read
        /// from it without a null check.
        /// </summary>
        public RunSensorParameters Parameter { get; set; }

        public RunSensor(IExecuteSensor sensorExecutor, ILogger<RunSensor> logger)
        {
            this.sensorExecutor = sensorExecutor;
            this.logger = logger;
        }

        public async Task<WorkflowStepExecutionResult> ExecuteAsync(StepExecutionContext context)
        {
            var result = await sensorExecutor.ExecuteSensorAsync(Parameter.SensorUUid, Parameter.VersionUUid).ConfigureAwait(false);
            switch (result.Status)
            {
                // A sensor failure is not a step failure: the error is logged and the workflow
                // continues.
                case ExecutionStatus.RUN_FAILED:
                    logger.LogError(
                      "Execution of sensor {SensorUuid} in step {StepName} of workflow {WorkflowUuid} failed due to the reason : {Reason}",
                      Parameter.SensorUUid, context.StepName, context.WorkflowUuid, result.Reason);
                    return WorkflowStepExecutionResult.Next();

                case ExecutionStatus.RUN_SUCCESS:
                    // The Reason placeholder here receives the status name, such as "RUN_SUCCESS",
                    // not result.Reason.
                    logger.LogInformation("Step {StepName} of workflow {WorkflowUuid} completed moving on to next step. Message : {Reason}",
                        context.StepName, context.WorkflowUuid, result.Status.ToString());
                    return WorkflowStepExecutionResult.Next();

                // Any status other than the two above ends the step as TaskFailed and passes
                // result.Reason along for diagnosis.
                default:
                    logger.LogError(
                      "Execution of sensor {SensorUuid} in step {StepName} of workflow {WorkflowUuid} failed due to the reason : {Reason}",
                      Parameter.SensorUUid, context.StepName, context.WorkflowUuid, "Unknown error occurred");

                    return WorkflowStepExecutionResult.Failed(new StepExecutionInfo
                    {
                        StatusInfo = new LanvaRen.UEM.WorkflowEngine.Models.StatusInfo
                        {
                            Code = WorkflowStepStatusCode.AgentStepExecutionFailed.GetValue(),
                        },
                        ExecutionLogs = result.Reason,
                    }, ExecutionErrorCode.TaskFailed);
            }
        }
    }
}
