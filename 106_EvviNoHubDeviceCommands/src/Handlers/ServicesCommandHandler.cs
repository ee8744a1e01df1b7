/*
 * Runs a batch services command: the command context is mapped to a ServicesCommand, validated,
 * and dispatched through a per-instance table from ServiceActions to one of five batch methods.
 * Each batch method reads the timeout once and walks ServiceNames in order. For each service it
 * checks the current status and capability through IServiceController. It then either skips the
 * service as already in the target state, records it as failed, or issues the control call and
 * waits for the target status. Per-service errors are logged and collected, cancellation escapes
 * the loop, and EmitBatchResult turns the failure list into one Completed, PartiallyCompleted or
 * Failed result.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.Common.Enums.DeviceCommands;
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
    /// Handles execution of ServicesCommand requests. Responsible for coordinating service operation validations,
    /// executing the handler-specific operation, and ensuring a response envelope is published for each processed batch.
    /// </summary>
    public class ServicesCommandHandler : CommandHandlerBase
    {
        /// <summary>
        /// Fallback used by GetTimeout when the command carries a default (zero) timeout; 300000 ms
        /// is 5 minutes, applied to each individual wait rather than to the whole batch.
        /// </summary>
        private const int DefaultTimeoutInMs = 300000; // 5 Minutes.
        private readonly IValidationHelper<ServicesCommand> validator;
        private readonly ILogger<ServicesCommandHandler> logger;
        private readonly IServiceController serviceController;
        /// <summary>
        /// Built once per instance in the constructor; exactly five actions are mapped, and
        /// HandleCommandExecution selects the batch method from here.
        /// </summary>
        private readonly Dictionary<ServiceActions, Func<ServicesCommand, CancellationToken, Task>> operations;

        /// <summary>
        /// Initializes a new instance of the <see cref="ServicesCommandHandler"/> class.
        /// </summary>
        /// <param name="validator">Validator used to verify command validity.</param>
        /// <param name="logger">Logger instance for diagnostics.</param>
        /// <param name="serviceController">Handles access to Windows services.</param>
        public ServicesCommandHandler(IValidationHelper<ServicesCommand> validator,
                                      ILogger<ServicesCommandHandler> logger,
                                      IServiceController serviceController)
            : base(logger)
        {
            this.validator = validator;
            this.logger = logger;
            this.serviceController = serviceController;
            // Each lambda forwards to the matching instance method; a new ServiceActions value
            // needs an entry here and a case in GetActionText, or the lookup fails and the result
            // text falls back to "process".
            this.operations = new Dictionary<ServiceActions, Func<ServicesCommand, CancellationToken, Task>>
            {
                { ServiceActions.Start, (cmd, token) => this.StartServicesAsync(cmd, token) },
                { ServiceActions.Stop, (cmd, token) => this.StopServicesAsync(cmd, token) },
                { ServiceActions.Restart, (cmd, token) => this.RestartServicesAsync(cmd, token) },
                { ServiceActions.Pause, (cmd, token) => this.PauseServicesAsync(cmd, token) },
                { ServiceActions.Resume, (cmd, token) => this.ResumeServicesAsync(cmd, token) },
            };
        }

        /// <summary>
        /// Handles the execution of a services batch command and publishes per-operation results.
        /// </summary>
        /// <param name="context">Context containing command data.</param>
        /// <param name="token">Cancellation token used to cancel execution.</param>
        /// <returns>
        /// A task representing the asynchronous execution.
        /// </returns>
        protected override async Task HandleCommandExecution(CommandContext context, CancellationToken token)
        {
            var command = DeviceCommandMappers.ToDeviceCommand<ServicesCommand>(context);

            // Validation runs before any service is touched, so an invalid command changes no
            // service state and this class emits no batch result for it.
            var validation = this.validator.Validate(command);
            if (!validation.IsValid)
            {
                // If the validator reports failure without its own status code, the general
                // ValidationFailed code is used for both the log entry and the exception message;
                // a null message becomes an empty string.
                var code = validation.StatusCode ?? GeneralStatusCodes.ValidationFailed;
                this.logger.LogError(
                    "Validation failed for ServicesCommand with CommandId {CommandId}. StatusCode={StatusCode}",
                    command.CommandId,
                    code.Code);

                throw new ValidationFailedException(code.Message ?? "");
            }

            // ServiceNames is joined for the log line, so a list of "A" and "B" is logged as "A,
            // B".
            this.logger.LogInformation(
                "Executing ServicesCommandHandler for CommandId: {CommandId}, Action: {Action}, Services: {ServiceNames}",
                command.CommandId,
                command.Action,
                string.Join(", ", command.ServiceNames));

            // The dictionary indexer throws KeyNotFoundException for an action with no entry; the
            // selected method emits the batch result itself, so nothing is emitted here after the
            // await.
            var operation = operations[command.Action];
            await operation(command, token);
        }

        /// <summary>
        /// Handles errors that occur during the execution of the services command.
        /// </summary>
        /// <param name="context">Context related to the failed command execution.</param>
        /// <param name="ex">Exception raised during execution.</param>
        protected override void LogError(CommandContext context, Exception ex)
        {
            // Takes the CommandId from the context rather than from a mapped command.
            logger.LogError(ex, "Failed to execute services command for CommandId: {CommandId}", context.CommandId);
        }

        /// <summary>
        /// Supplies the wording for EmitBatchResult messages; for example, Stop gives ("stop",
        /// "stopped"), and any value outside the five known actions falls back to ("process",
        /// "processed").
        /// </summary>
        private static (string Verb, string PastTense) GetActionText(ServiceActions action)
        {
            switch (action)
            {
                case ServiceActions.Start:
                    return ("start", "started");
                case ServiceActions.Stop:
                    return ("stop", "stopped");
                case ServiceActions.Restart:
                    return ("restart", "restarted");
                case ServiceActions.Pause:
                    return ("pause", "paused");
                case ServiceActions.Resume:
                    return ("resume", "resumed");
                default:
                    return ("process", "processed");
            }
        }

        private static TimeSpan GetTimeout(ServicesCommand command)
        {
            // A TimeoutInMs equal to its default (zero) means not set, so 0 becomes 300000 ms (5
            // minutes), while 30000 becomes 30 seconds.
            return command.TimeoutInMs != default
                       ? TimeSpan.FromMilliseconds(command.TimeoutInMs)
                       : TimeSpan.FromMilliseconds(DefaultTimeoutInMs);
        }

        private async Task StartServicesAsync(ServicesCommand command, CancellationToken cancellationToken)
        {
            // An already-cancelled token stops the batch before the timeout is read or any service
            // is contacted.
            cancellationToken.ThrowIfCancellationRequested();
            var timeout = GetTimeout(command);
            var failedServices = new List<string>();

            // Services are handled one at a time in list order; a duplicated name is processed
            // once per occurrence, and if it fails it is also counted once per occurrence.
            foreach (var serviceName in command.ServiceNames)
            {
                // Checked per service so cancellation takes effect between services; the
                // OperationCanceledException leaves the method before EmitBatchResult, so no
                // result is published for services already handled.
                cancellationToken.ThrowIfCancellationRequested();
                try
                {
                    // Only Running counts as done; any other state, including pending or paused,
                    // goes through Start and the wait. An already running service is neither
                    // restarted nor listed as failed.
                    if (serviceController.GetStatus(serviceName) == global::System.ServiceProcess.ServiceControllerStatus.Running)
                    {
                        this.logger.LogInformation("The service {ServiceName} is already running.", serviceName);
                        continue;
                    }

                    await StartAndWaitAsync(serviceName, timeout, cancellationToken).ConfigureAwait(false);
                    this.logger.LogInformation("The service {ServiceName} started successfully.", serviceName);
                }
                catch (Exception ex) when (!(ex is OperationCanceledException))
                {
                    // The filter lets cancellation propagate, while any other exception marks only
                    // this service as failed and the loop continues. That includes exceptions from
                    // the status query, the control call or the wait.
                    this.logger.LogError(ex, "Failed to start service {ServiceName}.", serviceName);
                    failedServices.Add(serviceName);
                }
            }

            // Called after the loop so one result covers the whole batch.
            this.EmitBatchResult(command, failedServices);
        }

        private async Task StopServicesAsync(ServicesCommand command, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();
            var timeout = GetTimeout(command);
            var failedServices = new List<string>();

            foreach (var serviceName in command.ServiceNames)
            {
                cancellationToken.ThrowIfCancellationRequested();

                try
                {
                    // An already stopped service counts as success without a stop request being
                    // sent.
                    if (serviceController.GetStatus(serviceName) == global::System.ServiceProcess.ServiceControllerStatus.Stopped)
                    {
                        this.logger.LogInformation("The service {ServiceName} is already stopped.", serviceName);
                        continue;
                    }

                    // A service that refuses stop is reported as failed without throwing, so the
                    // remaining services are still processed.
                    if (!serviceController.CanStop(serviceName))
                    {
                        this.logger.LogWarning("The service {ServiceName} cannot be stopped.", serviceName);
                        failedServices.Add(serviceName);
                        continue;
                    }

                    await StopAndWaitAsync(serviceName, timeout, cancellationToken).ConfigureAwait(false);
                    this.logger.LogInformation("The service {ServiceName} stopped successfully.", serviceName);
                }
                catch (Exception ex) when (!(ex is OperationCanceledException))
                {
                    this.logger.LogError(ex, "Failed to stop service {ServiceName}.", serviceName);
                    failedServices.Add(serviceName);
                }
            }

            this.EmitBatchResult(command, failedServices);
        }

        private async Task RestartServicesAsync(ServicesCommand command, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();
            var timeout = GetTimeout(command);
            var failedServices = new List<string>();

            foreach (var serviceName in command.ServiceNames)
            {
                cancellationToken.ThrowIfCancellationRequested();

                try
                {
                    // Any state other than Stopped, for example Running or Paused, is stopped
                    // first and must accept a stop; an already stopped service is only started.
                    if (serviceController.GetStatus(serviceName) != global::System.ServiceProcess.ServiceControllerStatus.Stopped)
                    {
                        if (!serviceController.CanStop(serviceName))
                        {
                            this.logger.LogWarning("The service {ServiceName} cannot be stopped for restart.", serviceName);
                            failedServices.Add(serviceName);
                            continue;
                        }

                        // The start below runs only after this wait returns, and the stop wait and
                        // the start wait each receive the full timeout.
                        await StopAndWaitAsync(serviceName, timeout, cancellationToken).ConfigureAwait(false);
                    }

                    await StartAndWaitAsync(serviceName, timeout, cancellationToken).ConfigureAwait(false);
                    this.logger.LogInformation("The service {ServiceName} restarted successfully.", serviceName);
                }
                catch (Exception ex) when (!(ex is OperationCanceledException))
                {
                    this.logger.LogError(ex, "Failed to restart service {ServiceName}.", serviceName);
                    failedServices.Add(serviceName);
                }
            }

            this.EmitBatchResult(command, failedServices);
        }

        private async Task PauseServicesAsync(ServicesCommand command, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();
            var timeout = GetTimeout(command);
            var failedServices = new List<string>();

            foreach (var serviceName in command.ServiceNames)
            {
                cancellationToken.ThrowIfCancellationRequested();

                try
                {
                    // Status is read once and reused for both checks below, so the decision rests
                    // on a single snapshot.
                    var currentStatus = serviceController.GetStatus(serviceName);

                    if (currentStatus == global::System.ServiceProcess.ServiceControllerStatus.Paused)
                    {
                        this.logger.LogInformation("The service {ServiceName} is already paused.", serviceName);
                        continue;
                    }

                    // Only a Running service may be paused; stopped or pending states are recorded
                    // as failures rather than thrown as exceptions.
                    if (currentStatus != global::System.ServiceProcess.ServiceControllerStatus.Running)
                    {
                        this.logger.LogWarning("The service {ServiceName} is not running and cannot be paused.", serviceName);
                        failedServices.Add(serviceName);
                        continue;
                    }

                    // Capability is queried only after both state checks pass.
                    if (!serviceController.CanPauseAndContinue(serviceName))
                    {
                        this.logger.LogWarning("The service {ServiceName} does not support pause.", serviceName);
                        failedServices.Add(serviceName);
                        continue;
                    }

                    await PauseAndWaitAsync(serviceName, timeout, cancellationToken).ConfigureAwait(false);
                    this.logger.LogInformation("The service {ServiceName} paused successfully.", serviceName);
                }
                catch (Exception ex) when (!(ex is OperationCanceledException))
                {
                    this.logger.LogError(ex, "Failed to pause service {ServiceName}.", serviceName);
                    failedServices.Add(serviceName);
                }
            }

            this.EmitBatchResult(command, failedServices);
        }

        private async Task ResumeServicesAsync(ServicesCommand command, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();
            var timeout = GetTimeout(command);
            var failedServices = new List<string>();

            foreach (var serviceName in command.ServiceNames)
            {
                cancellationToken.ThrowIfCancellationRequested();

                try
                {
                    // Mirrors pause: Running counts as success, only Paused may be resumed, and
                    // the service must support pause and continue.
                    var currentStatus = serviceController.GetStatus(serviceName);

                    if (currentStatus == global::System.ServiceProcess.ServiceControllerStatus.Running)
                    {
                        this.logger.LogInformation("The service {ServiceName} is already running.", serviceName);
                        continue;
                    }

                    if (currentStatus != global::System.ServiceProcess.ServiceControllerStatus.Paused)
                    {
                        this.logger.LogWarning("The service {ServiceName} is not paused and cannot be resumed.", serviceName);
                        failedServices.Add(serviceName);
                        continue;
                    }

                    if (!serviceController.CanPauseAndContinue(serviceName))
                    {
                        this.logger.LogWarning("The service {ServiceName} does not support resume.", serviceName);
                        failedServices.Add(serviceName);
                        continue;
                    }

                    await ResumeAndWaitAsync(serviceName, timeout, cancellationToken).ConfigureAwait(false);
                    this.logger.LogInformation("The service {ServiceName} resumed successfully.", serviceName);
                }
                catch (Exception ex) when (!(ex is OperationCanceledException))
                {
                    this.logger.LogError(ex, "Failed to resume service {ServiceName}.", serviceName);
                    failedServices.Add(serviceName);
                }
            }

            this.EmitBatchResult(command, failedServices);
        }

        /// <summary>
        /// Chooses the outcome by comparing the failure count with the requested count. With three
        /// services and one failure "B", the result is PartiallyCompleted with "Some services
        /// started successfully, but failed for: B". Three failures give Failed, and zero failures
        /// give Completed listing every requested name. An empty ServiceNames list also ends in
        /// Completed, with the text "Services [] started successfully".
        /// </summary>
        private void EmitBatchResult(ServicesCommand command, List<string> failedServices)
        {
            var (verb, pastTense) = GetActionText(command.Action);

            if (failedServices.Count > 0)
            {
                // Counts are compared, not names, so this branch is taken when every entry failed,
                // duplicates included.
                if (failedServices.Count == command.ServiceNames.Count)
                {
                    // Emit?.Invoke publishes only when a delegate is attached; with none, the
                    // outcome appears only in the logs.
                    Emit?.Invoke(StatusCodesUtils.CommandResults.Failed(
                        command.CommandId,
                        ExecutionStatusCodes.CommandActionFailed.WithDetails(
                            "Failed to " + verb + " services: " + string.Join(", ", failedServices))));
                    return;
                }

                Emit?.Invoke(StatusCodesUtils.CommandResults.PartiallyCompleted(
                    command.CommandId,
                    ExecutionStatusCodes.CommandActionPartiallyCompleted.WithDetails(
                        "Some services " + pastTense + " successfully, but failed for: " + string.Join(", ", failedServices))));
                return;
            }

            Emit?.Invoke(StatusCodesUtils.CommandResults.Completed(
                command.CommandId,
                ExecutionStatusCodes.CommandActionCompleted.WithDetails(
                    "Services [" + string.Join(", ", command.ServiceNames) + "] " + pastTense + " successfully")));
        }

        private async Task StartAndWaitAsync(string serviceName, TimeSpan timeout, CancellationToken cancellationToken)
        {
            // Issues the control request and then waits for Running within the given timeout;
            // anything the wait throws reaches the caller's catch.
            this.serviceController.Start(serviceName);
            await this.serviceController.WaitForStatusAsync(
                    serviceName,
                    global::System.ServiceProcess.ServiceControllerStatus.Running,
                    timeout,
                    cancellationToken)
                .ConfigureAwait(false);
        }

        private async Task StopAndWaitAsync(string serviceName, TimeSpan timeout, CancellationToken cancellationToken)
        {
            // Same request-then-wait pattern targeting Stopped, shared by the stop and restart
            // paths.
            this.serviceController.Stop(serviceName);
            await this.serviceController.WaitForStatusAsync(
                    serviceName,
                    global::System.ServiceProcess.ServiceControllerStatus.Stopped,
                    timeout,
                    cancellationToken)
                .ConfigureAwait(false);
        }

        private async Task PauseAndWaitAsync(string serviceName, TimeSpan timeout, CancellationToken cancellationToken)
        {
            // Waits for Paused after the pause request.
            this.serviceController.Pause(serviceName);
            await this.serviceController.WaitForStatusAsync(
                    serviceName,
                    global::System.ServiceProcess.ServiceControllerStatus.Paused,
                    timeout,
                    cancellationToken)
                .ConfigureAwait(false);
        }

        private async Task ResumeAndWaitAsync(string serviceName, TimeSpan timeout, CancellationToken cancellationToken)
        {
            // Resume waits for Running, the same target status that a start waits for.
            this.serviceController.Resume(serviceName);
            await this.serviceController.WaitForStatusAsync(
                    serviceName,
                    global::System.ServiceProcess.ServiceControllerStatus.Running,
                    timeout,
                    cancellationToken)
                .ConfigureAwait(false);
        }
    }
}
