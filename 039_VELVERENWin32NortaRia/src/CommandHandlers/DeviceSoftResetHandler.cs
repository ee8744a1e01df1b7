using System;
using System.Threading.Tasks;

using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions;
using VELVEREN.Win32.Utilities.RebootManagement.Interfaces;

using Microsoft.Extensions.Logging;

using EvviNo.Hub.Win32Agent.Common.Util;

namespace VELVEREN.Win32.NortaRia.CommandHandlers
{
    /// <summary>
    /// The device soft reset handler class
    /// </summary>
    /// <seealso cref="AW.Win32.NortaRia.CommandHandlers.ICommandHandler" />
    public class DeviceSoftResetHandler : ICommandHandler
    {
        /// <summary>
        /// The reboot in seconds
        /// </summary>
        private const int RebootTimeoutSeconds = 300;

        /// <summary>
        /// The evaluate reboot
        /// </summary>
        private readonly IEvaluateReboot evaluateReboot;

        /// <summary>
        /// The logger
        /// </summary>
        private readonly ILogger<DeviceSoftResetHandler> logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceSoftResetHandler"/> class.
        /// </summary>
        /// <param name="evaluateReboot">The evaluate reboot.</param>
        /// <param name="logger">The logger.</param>
        public DeviceSoftResetHandler(IEvaluateReboot evaluateReboot, ILogger<DeviceSoftResetHandler> logger)
        {
            Enforce.NotNull(evaluateReboot, nameof(evaluateReboot));
            Enforce.NotNull(logger, nameof(logger));

            this.evaluateReboot = evaluateReboot;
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
                await this.evaluateReboot.InitiateRebootAsync(RebootTimeoutSeconds, false).ConfigureAwait(false);
            }
            catch (Exception exception)
            {
                this.logger.LogError(exception, "Exception occured while scheduling device reboot.");
                return new ExecutionResult { ExecutionStatus = ExecutionStatus.Failed };
            }

            return new ExecutionResult { ExecutionStatus = ExecutionStatus.Successful };
        }
    }
}
