using VELVEREN.Win32.Agent.Entity.Ipc;

namespace VELVEREN.Win32.Utilities
{
    /// <summary>
    /// The agent service's pipe for messages from the user's processes.
    /// </summary>
    public interface IIpcMessageProvider : IMessageProvider<IpcEntity, IpcResponse>
    {
    }
}
