using VELVEREN.Win32.Utilities.GenericHelper;
using VELVEREN.Win32.Utilities.RebootManagement.Interfaces;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using EvviNo.Hub.DeviceCommands.CommandMappers;
using EvviNo.Hub.DeviceCommands.Commands;
using EvviNo.Hub.DeviceCommands.Interfaces;
using EvviNo.Hub.DeviceCommands.Utils;
using StatusCodesUtils = EvviNo.Hub.DeviceCommands.Utils.StatusCodesUtils;
using static EvviNo.Hub.DeviceCommands.Utils.StatusCodes;
using EvviNo.Hub.DeviceCommands.Validations;

namespace EvviNo.Hub.DeviceCommands.Handlers
{
    /// <summary>
    ///     Handles execution of <see cref="RebootCommand"/> requests.
    ///     Responsible for coordinating reboot scheduling and publishing response envelopes.
    /// </summary>
    public class RebootCommandHandler : CommandHandlerBase
    {
        private readonly IValidationHelper<RebootCommand> validator;
        private readonly IHelper helper;
        private readonly IEvaluateReboot evaluateReboot;
        private readonly ILogger<RebootCommandHandler> logger;

        /// <summary>
        ///     Initializes a new instance of the <see cref="RebootCommandHandler"/> class.
        /// </summary>
        /// <param name="validator">Validator used to verify command validity.</param>
        /// <param name="helper">Helper for accessing the system boot time.</param>
        /// <param name="evaluateReboot">Service that evaluates and performs reboot scheduling.</param>
        /// <param name="logger">Logger instance for diagnostics.</param>
        public RebootCommandHandler(
            IValidationHelper<RebootCommand> validator,
            IHelper helper,
            IEvaluateReboot evaluateReboot,
            ILogger<RebootCommandHandler> logger)
            : base(logger)
        {
            this.validator = validator;
            this.helper = helper;
            this.evaluateReboot = evaluateReboot;
            this.logger = logger;

        }

        /// <summary>
        ///     Handles the execution of a reboot command by validating, scheduling, and publishing status.
        /// </summary>
        /// <param name="context">Context containing command data.</param>
        /// <param name="token">Cancellation token used to cancel execution.</param>
        /// <returns>A task representing the asynchronous execution.</returns>
        protected override async Task HandleCommandExecution(CommandContext context, CancellationToken token)
        {
            var command = DeviceCommandMappers.ToDeviceCommand<RebootCommand>(context);

            // A command issued before the last reboot is reported as ignored instead of rebooting again.
            if (IsCommandOutdated(command))
            {
                logger.LogWarning(
                    "Reboot command is outdated for CommandId: {CommandId}",
                    command.CommandId);

                Emit(StatusCodesUtils.CommandResults.Completed(
                    command.CommandId,
                    RebootStatusCodes.RebootIgnored));
                return;
            }

            var validation = this.validator.Validate(command);
            if (!validation.IsValid)
            {
                var code = validation.StatusCode ?? GeneralStatusCodes.ValidationFailed;

                this.logger.LogError(
                    "Validation failed for RebootCommand with CommandId {CommandId}. StatusCode={StatusCode}",
                    command.CommandId,
                    code.Code);

                throw new ValidationFailedException(code.Message ?? "");
            }

            logger.LogInformation("Executing RebootCommandHandler for CommandId: {CommandId}", command.CommandId);

            var rebootId = Guid.NewGuid();
            await this.ScheduleRebootAsync(command, token);

            Emit(StatusCodesUtils.CommandResults.Completed(command.CommandId, RebootStatusCodes.RebootScheduled, new Dictionary<string, object>
            {
                ["RebootId"] = rebootId,
            }));
        }

        /// <summary>
        ///     Handles errors that occur during the execution of the reboot command.
        /// </summary>
        /// <param name="context">Context related to the failed command execution.</param>
        /// <param name="ex">Exception raised during execution.</param>
        protected override void LogError(CommandContext context, Exception ex)
        {
            logger.LogError(ex, "Failed to execute reboot command for CommandId: {CommandId}", context.CommandId);
        }

        /// <summary>
        ///     Schedules a system reboot using the provided reboot service.
        /// </summary>
        /// <param name="command">Validated reboot command payload.</param>
        /// <param name="token">Cancellation token to stop the operation if needed.</param>
        /// <returns>Completed task when the reboot has been scheduled.</returns>
        private async Task ScheduleRebootAsync(RebootCommand command, CancellationToken token)
        {
            token.ThrowIfCancellationRequested();

            // Evaluates and schedules a system reboot.
            await evaluateReboot.InitiateRebootAsync(command.RebootTimeoutInMs / 1000, command.IsForceReboot)
                                .ConfigureAwait(false);

            logger.LogInformation("Reboot scheduled successfully for CommandId: {CommandId}", command.CommandId);
        }

        private bool IsCommandOutdated(RebootCommand command)
        {
            var lastRebootTime = new DateTimeOffset(this.helper.GetBootTime(), TimeSpan.Zero);
            var isOutdated = command.IssuedAt <= lastRebootTime;
            if (isOutdated)
            {
                logger.LogInformation(
                "Ignoring RebootCommand with CommandId {CommandId} because the last reboot occurred at {LastRebootTime}.",
                command.CommandId,
                lastRebootTime);
            }

            return isOutdated;
        }
    }
}
