/*
 * Routes a CommandContext to the handler registered for its identifier and returns that handler's
 * result stream. Errors during setup become a single Failed result, not an exception. ExecuteAsync
 * reduces the stream to its last result.
 */
using Microsoft.Extensions.Logging;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using EvviNo.Hub.DeviceCommands.Interfaces;
using EvviNo.Hub.DeviceCommands.Utils;
using EvviNo.Hub.DeviceCommands.Utils.StatusCodesUtils;

namespace EvviNo.Hub.DeviceCommands.Implementations
{
    public class CommandDispatcher : ICommandDispatcher
    {
        private readonly ICommandRegistry registry;
        private readonly ILogger<CommandDispatcher> logger;

        public CommandDispatcher(ICommandRegistry registry, ILogger<CommandDispatcher> logger)
        {
            this.registry = registry;
            this.logger = logger;
        }

        public IObservable<CommandResult> ExecuteObservable(CommandContext ctx)
        {
            // With no context there is no CommandId, so the single Failed result carries an empty
            // Guid.
            if (ctx == null)
            {
                logger.LogError("CommandContext is null.");
                return Observable.Return(
                    CommandResults.Failed(Guid.Empty, StatusCodes.DispatcherStatusCodes.CommandContextNull)
                );
            }

            try
            {
                logger.LogInformation("Received command with Identifer: {CommandIdentifierString}, Name: {CommandName}, CommandId: {CommandId}, IssuedAt: {IssuedAt}",
                    ctx.CommandIdentifierString,
                    ctx.Name,
                    ctx.CommandId,
                    ctx.IssuedAt
                );

                var handlerResult = registry.Resolve(ctx.CommandIdentifierString);
                // Execute returns a deferred observable, so the handler runs only on subscription.
                // Its errors arrive as OnError, not in the catch blocks below.
                return handlerResult.Execute(ctx);
            }
            catch (InvalidOperationException ex)
            {
                // Reached when the identifier is not registered, or when the handler factory
                // called inside Resolve throws InvalidOperationException.
                logger.LogError(ex, "Failed while resolving handler for CommandId: {CommandId}, Identifier: {CommandIdentifier}, Name: {CommandName}",
                    ctx.CommandId,
                    ctx.CommandIdentifierString,
                    ctx.Name
                );
                return Observable.Return(CommandResults.Failed(ctx.CommandId, StatusCodes.DispatcherStatusCodes.HandlerResolutionFailed.WithDetails(ex.Message)));
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed to prepare execution for CommandId: {CommandId}, Identifier: {CommandIdentifier}, Name: {CommandName}",
                    ctx.CommandId,
                    ctx.CommandIdentifierString,
                    ctx.Name
                );
                return Observable.Return(CommandResults.Failed(ctx.CommandId, StatusCodes.GeneralStatusCodes.Unknown.WithDetails(ex.Message)));
            }
        }

        /// <summary>
        /// Waits for the stream to finish and returns its last result. A stream that completes
        /// without emitting yields NoResultEmitted, and an OnError makes the awaited task throw. A
        /// notification without buttons, for example, emits one result and completes, so that
        /// result is returned.
        /// </summary>
        public async Task<CommandResult> ExecuteAsync(CommandContext ctx) =>
            await ExecuteObservable(ctx)
                .DefaultIfEmpty(CommandResults.Failed(ctx?.CommandId ?? Guid.Empty, StatusCodes.GeneralStatusCodes.NoResultEmitted))
                .LastAsync()
                .ToTask();
    }
}
