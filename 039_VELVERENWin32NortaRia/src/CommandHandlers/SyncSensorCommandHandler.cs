/*
 * Handles the sensor sync command by resolving the current sensor user context. With that
 * context's user SID and device-only flag, it first syncs sensor metadata and then processes a
 * device sensor sample through the facade.
 */
using System;
using System.Threading.Tasks;
using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions;
using Microsoft.Extensions.Logging;
using EvviNo.WUA.DeviceSensor.Business;

namespace VELVEREN.Win32.NortaRia.CommandHandlers
{
    public class SyncSensorCommandHandler : ICommandHandler
    {
        private readonly ILogger<SyncSensorCommandHandler> logger;
        private readonly ISensorUserContextProvider sensorUserContextProvider;
        private readonly IDeviceSensorFacade deviceSensorFacade;

        public SyncSensorCommandHandler(IDeviceSensorFacade deviceSensorFacade, ILogger<SyncSensorCommandHandler> logger, ISensorUserContextProvider sensorUserContextProvider)
        {
            this.deviceSensorFacade = deviceSensorFacade;
            this.logger = logger;
            this.sensorUserContextProvider = sensorUserContextProvider;
        }

        /// <summary>
        /// The command type and payload are never examined. An exception from any step, including
        /// the context lookup, is logged and returns Failed, and if the metadata sync throws,
        /// sample processing does not run.
        /// </summary>
        public async Task<ExecutionResult> ProcessCommandAsync(ProcessCommandEntity commandDetails)
        {
            try
            {
                var sensorContext = await sensorUserContextProvider.GetSensorUserContextAsync().ConfigureAwait(false);
                await deviceSensorFacade
                    .SyncSensorMetadataAsync(sensorContext.UserSid, sensorContext.DeviceContextOnly)
                    .ConfigureAwait(false);
                await deviceSensorFacade
                    .ProcessDeviceSensorSampleAsync(sensorContext.UserSid, sensorContext.DeviceContextOnly)
                    .ConfigureAwait(false);

                return new ExecutionResult { ExecutionStatus = ExecutionStatus.Completed };
            }
            catch (Exception e)
            {
                logger.LogError(e, "Sync sensor command failed.");

                return new ExecutionResult { ExecutionStatus = ExecutionStatus.Failed };
            }
        }
    }
}
