/*
 * Contract for a handler that turns a CommandContext into an observable stream of CommandResult
 * values.
 */
using EvviNo.Hub.DeviceCommands.Utils;

namespace EvviNo.Hub.DeviceCommands.Interfaces
{
    public interface ICommandHandler
    {
        System.IObservable<CommandResult> Execute(CommandContext context);
    }
}
