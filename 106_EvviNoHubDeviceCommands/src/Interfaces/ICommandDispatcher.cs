using System.Threading.Tasks;
using EvviNo.Hub.DeviceCommands.Utils;

namespace EvviNo.Hub.DeviceCommands.Interfaces
{
    /// <summary>
    /// Command dispatcher.
    /// </summary>
    public interface ICommandDispatcher
    {
        /// <summary>
        /// Executes the command and returns its result.
        /// </summary>
        Task<CommandResult> ExecuteAsync(CommandContext ctx);

        /// <summary>
        /// Executes the command and returns an observable stream of results.
        /// </summary>
        System.IObservable<CommandResult> ExecuteObservable(CommandContext ctx);
    }
}
