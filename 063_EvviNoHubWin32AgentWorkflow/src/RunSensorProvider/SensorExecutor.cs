/*
 * Runs one sensor version for the active user. It resolves the active user's SID, fetches the
 * sensor definition for that user, and passes it to the device sensor evaluator. The outcome is
 * folded into a SensorStepResult that starts as Failure and becomes Success only when evaluation
 * neither fails nor is skipped. In the other cases Reason holds the definition error, the
 * evaluator's execution logs or the exception message.
 */
namespace EvviNo.Hub.Win32Agent.Workflow.RunSensorProvider;

using System;
using System.Threading.Tasks;
using VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions;
using Core.Provider;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.Device.Management;
using EvviNo.Hub.DeviceManagementResources.Entities;
using EvviNo.Hub.DeviceManagementResources.Sensor;
using EvviNo.Hub.Win32Agent.Common.Util;
using EvviNo.WUA.DeviceSensor.Business.DeviceSensorSampleEvaluator;

/// <summary>
/// sensor executor for executing sensor.
/// </summary>
public class SensorExecutor : IExecuteSensor
{
    private readonly IProvideSensorDefinition sensorDefinitionProvider;
    private readonly ILogger<SensorExecutor> logger;
    private readonly IDeviceSensorEvaluator deviceSensorEvaluator;
    private readonly IUserMapProvider userMapProvider;

    /// <summary>
    /// Initializes an instance of the <see cref="SensorExecutor"/> class.
    /// </summary>
    public SensorExecutor(
        IProvideSensorDefinition sensorDefinitionProvider,
        ILogger<SensorExecutor> logger,
        IDeviceSensorEvaluator deviceSensorEvaluator,
        IUserMapProvider userMapProvider)
    {
        Enforce.NotNull(sensorDefinitionProvider, nameof(sensorDefinitionProvider));
        Enforce.NotNull(logger, nameof(logger));
        Enforce.NotNull(deviceSensorEvaluator, nameof(deviceSensorEvaluator));
        this.sensorDefinitionProvider = sensorDefinitionProvider;
        this.logger = logger;
        this.deviceSensorEvaluator = deviceSensorEvaluator;
        this.userMapProvider = userMapProvider;
    }

    /// <inheritdoc/>
    public async Task<SensorStepResult> ExecuteSensorAsync(Guid sensorUuid, Guid versionUuid)
    {
        // Starting at Failure means every early return and every caught exception reports failure
        // without setting the status again.
        var response = new SensorStepResult
        {
            Status = ExecutionStatus.Failure
        };

        try
        {
            var userSid = await userMapProvider.GetActiveUserSidAsync().ConfigureAwait(false);
            // The definition is requested for the active user's SID, and the same SID is passed to
            // the evaluator.
            var definition = await sensorDefinitionProvider.GetSensorDefinitionAsync(sensorUuid, versionUuid, userSid).ConfigureAwait(false);
            if (!definition.IsSuccess)
            {
                response.Reason = definition.ErrorInfo.Reason;
                return response;
            }

            var evaluationResult = await deviceSensorEvaluator.EvaluateSensorAsync(definition.Value, userSid).ConfigureAwait(false);

            // Skipped is treated like Failure. Both leave the status at Failure and take their
            // reason from the execution logs.
            if (evaluationResult.ExecutionStatus.Equals(ExecutionStatus.Failure)
                    || evaluationResult.ExecutionStatus.Equals(ExecutionStatus.Skipped))
            {
                response.Reason = evaluationResult.SensorAttribute.ExecutionLogs.ToString();
            }
            else
            {
                response.Status = ExecutionStatus.Success;
            }
        }
        catch (Exception e)
        {
            logger.LogError(e, "Sensor Execution failed {sensorUuid}.", sensorUuid);
            // Exceptions are logged with the sensor UUID and returned as a failed result, not
            // rethrown.
            response.Reason = e.Message;
        }

        return response;
    }
}
