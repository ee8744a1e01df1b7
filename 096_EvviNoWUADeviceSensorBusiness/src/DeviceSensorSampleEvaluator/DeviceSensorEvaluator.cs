/*
 * Runs each sensor definition through an executor, stores what it returns and marks changed
 * sensors, one sensor at a time. Each definition is mapped to a SensorDefinition and executed. A
 * non-null result is checked by the delta calculator, and a changed sensor's UuId is saved as a
 * change. A failed or timed-out run takes the user's last stored value instead. The result is then
 * saved as a one-item value list. Exceptions are caught and logged per sensor, so EvaluateAsync
 * goes on to the next definition and always returns normally.
 */
using VELVEREN.Win32.Agent.Entity.DeviceSensors;
using Core.Model;
using Core.Provider;
using Microsoft.Extensions.Logging;
using System.Text;
using EvviNo.WUA.DeviceSensor.Business.Interfaces;

namespace EvviNo.WUA.DeviceSensor.Business.DeviceSensorSampleEvaluator
{
    public class DeviceSensorEvaluator : IDeviceSensorEvaluator
    {
        private readonly IDeviceSensorExecutor deviceSensorExecutor;
        private readonly ICustomQueryProvider provider;
        private readonly IDeltaCalculator calculator;
        private readonly ILogger<DeviceSensorEvaluator> logger;

        public DeviceSensorEvaluator(IDeviceSensorExecutor deviceSensorExecutor, ICustomQueryProvider provider, IDeltaCalculator calculator, ILogger<DeviceSensorEvaluator> logger)
        {
            this.deviceSensorExecutor = deviceSensorExecutor;
            this.provider = provider;
            this.calculator = calculator;
            this.logger = logger;
        }

        /// <summary>
        /// Sensors run in sequence, each awaited before the next starts; the per-sensor responses
        /// are discarded.
        /// </summary>
        public async Task EvaluateAsync(IEnumerable<CustomQueryDetailModel> customQueryDetailModels, string userSid)
        {
            foreach (var customQuery in customQueryDetailModels)
            {
                await EvaluateSensorAsync(customQuery, userSid).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// The response starts as Failed with no SensorAttribute, so if mapping or execution
        /// throws, the caller gets Failed with a null SensorAttribute.
        /// </summary>
        public async Task<SensorExecutionResponse> EvaluateSensorAsync(CustomQueryDetailModel model, string userSid)
        {
            // Initialize return variable
            SensorExecutionResponse sensorResponse = new SensorExecutionResponse
            {
                ExecutionStatus = VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions.ExecutionStatus.Failed
            };

            try
            {
                sensorResponse = await this.deviceSensorExecutor.ExecuteSensorAsync(this.MapCustomQueryDetail(model)).ConfigureAwait(false);

                // With the executor in this document, Value is set only on a Completed run, so
                // failed runs skip the change check.
                if (sensorResponse.SensorAttribute.Value is not null)
                {
                    if (await this.calculator.IsSensorChangedAsync(MapToSensorLatestModel(sensorResponse.SensorAttribute), userSid).ConfigureAwait(false))
                    {
                        await this.provider.SaveSensorChangesAsync(sensorResponse.SensorAttribute.UuId, userSid).ConfigureAwait(false);
                    }
                }

                // The fallback runs after the change check, so a value restored from storage is
                // never itself marked as a change.
                if (sensorResponse.ExecutionStatus == VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions.ExecutionStatus.Failed || sensorResponse.ExecutionStatus == VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions.ExecutionStatus.Timedout)
                {
                    var lastSensor = await this.provider.GetLatestSensorAsync(sensorResponse.SensorAttribute.UuId, userSid).ConfigureAwait(false);
                    if (lastSensor is not null)
                    {
                        sensorResponse.SensorAttribute.Value = lastSensor.Value;
                        logger.LogInformation("{sensor} failed execution {ExecutionLog}-Fetching Successful Sensor Execution Value -{Value}", sensorResponse.SensorAttribute.Name, sensorResponse.SensorAttribute.ExecutionLogs, lastSensor.Value);
                    }
                }

                // The value is saved for every run that reaches here, failed or not, along with
                // its execution logs and time.
                var model1 = MapToSensorValueModel(sensorResponse.SensorAttribute);
                var list = new List<DeviceSensorValueModel> { model1 };
                await provider.SaveSensorValuesAsync(list, userSid).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                // The logs are replaced by the exception text only when the executor returned an
                // attribute; an exception before that leaves SensorAttribute null.
                logger.LogError(ex, "Error occurred while evaluating sensor");
                if (sensorResponse.SensorAttribute != null)
                {
                    sensorResponse.SensorAttribute.ExecutionLogs = new StringBuilder(ex.ToString());
                }
            }

            return sensorResponse;
        }

        /// <summary>
        /// new Guid throws FormatException on a malformed Uuid; that exception is caught in
        /// EvaluateSensorAsync. A whitespace-only architecture string falls back to SAME.
        /// </summary>
        private SensorDefinition MapCustomQueryDetail(CustomQueryDetailModel definition) => new SensorDefinition
        {
            Name = definition.Name,
            Uuid = new Guid(definition.Uuid),
            EventTriggers = definition.SubscribedEvents.Select(p => p.ToString()),
            ScriptData = definition.CommandDefinition,
            QueryResponseType = definition.ValueDataType,
            ExecutionContext = definition.ExecutionContext.ToString(),
            ExecutionArchitecture = !string.IsNullOrWhiteSpace(definition.ExecutionArchitecture.ToString()) ? definition.ExecutionArchitecture.ToString() : ExecutionArchitecture.SAME.ToString(),
            SensorUuid = definition.SensorUuid
        };

        private SensorLatestValuesModel MapToSensorLatestModel(SensorAttribute attribute) => new SensorLatestValuesModel
        {
            Udid = new Guid(attribute.UuId),
            Value = attribute.Value,
        };

        /// <summary>
        /// ExecutionLogs must be non-null here; the executor in this document always sets a
        /// StringBuilder.
        /// </summary>
        private DeviceSensorValueModel MapToSensorValueModel(SensorAttribute attribute) => new DeviceSensorValueModel
        {
            ExecutionLogs = attribute.ExecutionLogs.ToString(),
            AttributeUuid = attribute.UuId,
            SensorValues = attribute.Value,
            LastExecutedTime = attribute.ExecutedAt
        };
    }
}
