using VELVEREN.Win32.Agent.Entity.Ipc;

namespace VELVEREN.Win32.Utilities
{
    /// <summary>
    /// The agent service's pipe for messages from system processes only.
    /// </summary>
    public interface IIpcSecureMessageProvider : IMessageProvider<IpcEntity, IpcResponse>
    {
    }
}
