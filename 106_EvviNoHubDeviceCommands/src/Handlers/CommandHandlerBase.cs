/*
 * Wraps a command handler's async work in a cold observable of CommandResult. Each subscription
 * creates a timeout token, points Emit at the subscriber and runs HandleCommandExecution. It then
 * completes, or logs the exception and sends it through OnError.
 */
using Microsoft.Extensions.Logging;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using EvviNo.Hub.DeviceCommands.Interfaces;
using EvviNo.Hub.DeviceCommands.Utils;

namespace EvviNo.Hub.DeviceCommands.Handlers
{
    /// <summary>
    /// Base class for command handlers.
    /// </summary>
    public abstract class CommandHandlerBase : ICommandHandler
    {
        private readonly ILogger logger;

        /// <summary>
        /// Holds the current subscriber's OnNext from the start of Execute, so subclasses can push
        /// results. It is null before the first subscription.
        /// </summary>
        protected Action<CommandResult>? Emit { get; set; }

        protected CommandHandlerBase(
            ILogger logger)
        {
            this.logger = logger;
        }

        public IObservable<CommandResult> Execute(CommandContext context) =>
            Observable.Create<CommandResult>(async observer =>
            {
                // A TimeoutInMs of 0 means no timeout; 5000, for example, cancels the handler's
                // token after five seconds.
                var cts = new CancellationTokenSource(context.TimeoutInMs == 0 ? Timeout.Infinite : context.TimeoutInMs);

                try
                {
                    Emit = observer.OnNext;

                    await HandleCommandExecution(context, cts.Token).ConfigureAwait(false);
                    observer.OnCompleted();
                }
                catch (Exception ex)
                {
                    LogError(context, ex);
                    observer.OnError(ex);
                }
                finally
                {
                    // Cancelling also runs every callback the handler registered on the token,
                    // even after a normal finish.
                    cts.Cancel();
                    cts.Dispose();
                }

                return Disposable.Empty;
            });

        protected abstract Task HandleCommandExecution(CommandContext context, CancellationToken token);

        protected virtual void LogError(CommandContext context, Exception ex)
        {
            logger.LogError(ex, "Error in {CommandId}", context.CommandId);
        }

    }
}
