/*
 * Contract for a synchronous IPC handler that turns one request entity into a response.
 */
using VELVEREN.Win32.Agent.Entity.Ipc;

namespace EvviNo.Hub.Win32Agent.UserProcess.Business.Handlers;

public interface IIpcHandler
{
    IpcResponse ProcessRequest(IpcEntity ipcEntity);
}
