/*
 * Handles a device information query by sending a DeviceInformation sample through the sample
 * sender, but only when the unified handler reports the Windows10WithoutOMADM behaviour type. For
 * any other behaviour type it logs a warning and still reports success, so the command is consumed
 * without anything being sent. An exception from checking the behaviour type or from sending the
 * sample is logged and answered with an ExecutionResult whose status is left unassigned.
 */
using System;
using System.Threading.Tasks;

using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions;
using VELVEREN.Win32.AgentHandler.Interrogator.Sender;
using VELVEREN.Win32.Unified.Handlers;

using Microsoft.Extensions.Logging;

using EvviNo.Hub.Win32Agent.Common.Util;

namespace VELVEREN.Win32.NortaRia.CommandHandlers
{
    /// <summary>
    /// The Device Query Handler class
    /// </summary>
    /// <seealso cref="ICommandHandler"/>
    public class DeviceQueryHandler : ICommandHandler
    {
        private readonly IUnifiedHandler unifiedHandler;
        private readonly ISampleSender sender;
        private readonly ILogger<DeviceQueryHandler> logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceQueryHandler"/> class.
        /// </summary>
        /// <param name="unifiedHandler">The Unified Handler</param>
        /// <param name="sender">The Sample Sender</param>
        /// <param name="logger">The logger</param>
        public DeviceQueryHandler(IUnifiedHandler unifiedHandler, ISampleSender sender, ILogger<DeviceQueryHandler> logger)
        {
            // The strings passed here are descriptive labels rather than parameter names, and they
            // are what identifies the missing dependency in the check's output.
            Enforce.NotNull(unifiedHandler, "Unified Handler");
            Enforce.NotNull(sender, "Sample Sender");
            this.unifiedHandler = unifiedHandler;
            this.sender = sender;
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
            try
            {
                // The behaviour type is queried afresh for each command, so the branch taken
                // follows the agent's current behaviour and not the one it had at construction.
                if (await this.unifiedHandler.GetAgentBehaviourTypeAsync().ConfigureAwait(false) == AgentBehaviourType.Windows10WithoutOMADM)
                {
                    await this.sender.SendSampleAsync(SampleType.DeviceInformation).ConfigureAwait(false);
                }
                else
                {
                    this.logger.LogWarning("Agent Behavior is not Windows10WithoutOMADM. Hence not sending DeviceInformationSample");
                }

                // Success is reported once the send completes without throwing. The sender's
                // return value is not inspected on this path.
                return new ExecutionResult { ExecutionStatus = ExecutionStatus.Successful };
            }
            catch (Exception exception)
            {
                this.logger.LogError(exception, "Unable to process device information command");
                // No ExecutionStatus is set on this result, so the type's default status is
                // returned instead of Successful.
                return new ExecutionResult();
            }
        }
    }
}
