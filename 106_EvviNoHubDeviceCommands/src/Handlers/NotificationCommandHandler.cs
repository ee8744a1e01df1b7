/*
 * Shows a toast for a notification command and reports the outcome through Emit. It maps the
 * context to a NotificationCommand and validates it; a failure throws ValidationFailedException,
 * which the base class turns into OnError. A toast without buttons is shown once and reports one
 * result at once. A toast with buttons waits for the first of a click, a dismissal, a display
 * failure or the command timeout, and only that first outcome is reported.
 */
using VELVEREN.Win32.Agent.Entity.Notification;
using Microsoft.Extensions.Logging;
using System.Threading;
using EvviNo.Hub.DeviceCommands.CommandMappers;
using EvviNo.Hub.DeviceCommands.Commands;
using EvviNo.Hub.DeviceCommands.Interfaces;
using EvviNo.Hub.DeviceCommands.Utils;
using EvviNo.Hub.DeviceCommands.Validations;
using FuncResult = EvviNo.Hub.Win32Agent.Common.FuncResult;
using EvviNo.Hub.DeviceCommands.Utils.StatusCodesUtils;

namespace EvviNo.Hub.DeviceCommands.Handlers
{
    public class NotificationCommandHandler : CommandHandlerBase
    {
        private readonly IValidationHelper<NotificationCommand> validator;
        private readonly ICreateToastHandler createToastHandler;
        private readonly ILogger<NotificationCommandHandler> logger;

        public NotificationCommandHandler(
            IValidationHelper<NotificationCommand> validator,
            ICreateToastHandler createToastHandler,
            ILogger<NotificationCommandHandler> logger
        ) : base(logger)
        {
            this.validator = validator;
            this.createToastHandler = createToastHandler;
            this.logger = logger;
        }

        protected override Task HandleCommandExecution(CommandContext context, CancellationToken token)
        {
            NotificationCommand cmd = DeviceCommandMappers.ToDeviceCommand<NotificationCommand>(context);

            var validationResult = validator.Validate(cmd);
            if (!validationResult.IsValid)
            {
                // Uses the generic ValidationFailed code when the validator gave no StatusCode.
                // The exception carries only the message, so the code itself is recorded only in
                // this log line.
                CommandStatusCode errorCode = validationResult.StatusCode ?? StatusCodes.GeneralStatusCodes.ValidationFailed;
                logger.LogError("Validation failed for NotificationCommand with CommandId {CommandId}. StatusCode={StatusCode}",
                    cmd.CommandId,
                    errorCode.Code
                );
                throw new ValidationFailedException(errorCode.Message ?? "");
            }


            // True for a null Toast, null Buttons or an empty button list; all three take the path
            // without feedback.
            if (cmd.Toast?.Buttons?.Any() != true)
            {
                // If no buttons, just send a basic notification
                NotificationWithoutFeedback(cmd);
                return Task.CompletedTask;
            }

            return NotificationWithFeedback(cmd, token);
        }

        /// <summary>
        /// The base class calls this for validation failures, timeouts and any other exception
        /// thrown by HandleCommandExecution.
        /// </summary>
        protected override void LogError(CommandContext context, Exception ex)
        {
            logger.LogError(ex, "Failed to execute notification command for CommandId: {CommandId}", context.CommandId);
        }


        /// <summary>
        /// Emits Completed or Failed right away, depending on the result code; on failure, the
        /// details hold the code's enum text.
        /// </summary>
        private void NotificationWithoutFeedback(NotificationCommand command)
        {
            FuncResult.ResultErrorCode operationResult = createToastHandler.CreateActionCenterNotification(command.Toast);
            if (operationResult == FuncResult.ResultErrorCode.Success)
            {
                Emit?.Invoke(CommandResults.Completed(command.CommandId, StatusCodes.ExecutionStatusCodes.CommandActionCompleted));
            }
            else
            {
                Emit?.Invoke(CommandResults.Failed(command.CommandId, StatusCodes.ExecutionStatusCodes.CommandActionFailed.WithDetails($"{operationResult}")));
            }
        }

        /// <summary>
        /// Turns the toast callbacks into a Task. isCompleted is a 0/1 flag swapped atomically, so
        /// whichever of the timeout, click, dismissal or failure callbacks swaps it first wins. The
        /// others return without logging or emitting.
        /// </summary>
        private Task NotificationWithFeedback(NotificationCommand command, CancellationToken token)
        {
            var tcs = new TaskCompletionSource<bool>();
            int isCompleted = 0;

            // If the token is already cancelled, this callback runs at once. It also fires when
            // the base class cancels the token in its finally after a normal finish; the flag is 1
            // by then, so no timeout warning is logged.
            token.Register(() =>
            {
                if (Interlocked.Exchange(ref isCompleted, 1) == 0)
                {
                    logger.LogWarning("Notification command timed out for CommandId: {CommandId}", command.CommandId);
                    // A cancelled task makes the base class's await throw, so a timeout ends the
                    // observable with OnError and emits no result.
                    tcs.TrySetCanceled(token);
                }
            });

            createToastHandler.CreateActionCenterNotification(
                command.Toast,
                buttonArgument =>
                {
                    if (Interlocked.Exchange(ref isCompleted, 1) == 1)
                    {
                        return Task.CompletedTask;
                    }

                    logger.LogInformation("Button clicked: {Argument}", buttonArgument);
                    // The details hold the button argument, or an empty string when it is null.
                    Emit?.Invoke(CommandResults.Completed(command.CommandId, StatusCodes.ExecutionStatusCodes.CommandActionCompleted.WithDetails(buttonArgument ?? "")));
                    tcs.TrySetResult(true);
                    return Task.CompletedTask;
                },
                dismissalReason =>
                {
                    if (Interlocked.Exchange(ref isCompleted, 1) == 1)
                    {
                        return Task.CompletedTask;
                    }

                    logger.LogInformation("Toast dismissed with reason: {DismissalReason} for CommandId: {CommandId}", dismissalReason, command.CommandId);
                    Emit?.Invoke(CommandResults.Completed(command.CommandId, StatusCodes.ExecutionStatusCodes.CommandActionCompleted.WithDetails($"{dismissalReason}")));
                    tcs.TrySetResult(true);
                    return Task.CompletedTask;
                },
                () =>
                {
                    if (Interlocked.Exchange(ref isCompleted, 1) == 1)
                    {
                        return Task.CompletedTask;
                    }

                    logger.LogError("Failed to display toast notification for CommandId: {CommandId}", command.CommandId);
                    Emit?.Invoke(CommandResults.Failed(command.CommandId, StatusCodes.ExecutionStatusCodes.CommandActionFailed));
                    // Sets false rather than faulting, so after the Failed result the base class
                    // still calls OnCompleted.
                    tcs.TrySetResult(false);
                    return Task.CompletedTask;
                }
            );

            // Stays pending until one of the four outcomes happens.
            return tcs.Task;
        }

    }
}
