/*
 * Converts a single-user device into a multi-user one when a user reassignment command arrives. It
 * first rejects any other command type. It then saves multi-user mode through the reassignment
 * utility and afterwards sends a DeviceCapabilities sample, so the reported capabilities include
 * the new setting. The steps run in that order and stop at the first failure, and each such
 * failure returns Failed with an explanatory message in Logs. An unexpected exception is logged
 * and returned as Failed without a Logs message.
 */
using System;
using System.Threading.Tasks;

using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions;
using VELVEREN.Win32.AgentHandler.Interrogator.Sender;
using VELVEREN.Win32.Utilities;

using Microsoft.Extensions.Logging;

using EvviNo.Hub.Win32Agent.Common.Util;

namespace VELVEREN.Win32.NortaRia.CommandHandlers
{
    /// <summary>
    /// Device Reassignment Command Handler
    /// </summary>
    /// <seealso cref="AW.Win32.NortaRia.CommandHandlers.ICommandHandler" />
    public class DeviceReassignmentCommandHandler : ICommandHandler
    {
        private readonly IDeviceReassignmentUtility deviceReassignmentUtility;
        private readonly ISampleSender sampleSender;
        private readonly ILogger<DeviceReassignmentCommandHandler> logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceReassignmentCommandHandler"/> class.
        /// </summary>
        /// <param name="deviceReassignmentUtility">The device reassignment utility.</param>
        /// <param name="sampleSender">The sample sender.</param>
        /// <param name="logger">The logger.</param>
        /// <exception cref="System.ArgumentNullException">
        /// deviceReassignmentUtility
        /// or
        /// sampleSender
        /// or
        /// logger
        /// </exception>
        public DeviceReassignmentCommandHandler(IDeviceReassignmentUtility deviceReassignmentUtility, ISampleSender sampleSender, ILogger<DeviceReassignmentCommandHandler> logger)
        {
            Enforce.NotNull(deviceReassignmentUtility, nameof(deviceReassignmentUtility));
            Enforce.NotNull(sampleSender, nameof(sampleSender));
            Enforce.NotNull(logger, nameof(logger));
            this.deviceReassignmentUtility = deviceReassignmentUtility;
            this.sampleSender = sampleSender;
            this.logger = logger;
        }

        /// <summary>
        /// Processes the command asynchronous.
        /// </summary>
        /// <param name="commandDetails">The command details.</param>
        /// <returns>
        /// Execution result
        /// </returns>
        public async Task<ExecutionResult> ProcessCommandAsync(ProcessCommandEntity commandDetails)
        {
            // This type check sits outside the try block, so a mismatched command is rejected
            // before any device state changes. The rejected type is echoed in Logs, for example
            // "Invalid command type: DeviceWorkFlowExecuteCommand".
            if (commandDetails.CommandType != DeviceQueueCommandType.DeviceUserReassignmentCommand)
            {
                return new ExecutionResult { ExecutionStatus = ExecutionStatus.Failed, Logs = $"Invalid command type: {commandDetails.CommandType}" };
            }

            try
            {
                // The setting has to be saved before the capability sample is sent, since that
                // sample is meant to carry the multi user capable flag, as the failure message
                // below states.
                if (!await this.deviceReassignmentUtility.SetMultiUserModeAsync().ConfigureAwait(false))
                {
                    return new ExecutionResult { ExecutionStatus = ExecutionStatus.Failed, Logs = "Failed to save multi user capable." };
                }

                // If this send reports failure, the multi-user setting saved above stays in place,
                // so the command returns Failed even though device state has already changed.
                if (!await this.sampleSender.SendSampleAsync(SampleType.DeviceCapabilities).ConfigureAwait(false))
                {
                    return new ExecutionResult { ExecutionStatus = ExecutionStatus.Failed, Logs = "Failed to send device capability sample with multi user capable set." };
                }

                return new ExecutionResult { ExecutionStatus = ExecutionStatus.Successful };
            }
            catch (Exception exception)
            {
                // This catch covers both awaited steps. The exception is recorded in the log
                // rather than in the result's Logs text.
                this.logger.LogError(exception, "Migration of single user device to multi user device failed.");
                return new ExecutionResult { ExecutionStatus = ExecutionStatus.Failed };
            }
        }
    }
}
