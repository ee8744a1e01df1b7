/*
 * Contract for resolving the command handler that matches a device queue command type.
 */
using VELVEREN.Win32.Agent.Entity;

namespace VELVEREN.Win32.NortaRia.CommandHandlers
{
    public interface ICommandHandlerFactory
    {
        ICommandHandler CreateObject(DeviceQueueCommandType deviceQueueCommandType);
    }
}
