/*
 * Looks up a synchronous or asynchronous IPC handler by IpcTypes value; either method may return
 * null.
 */
using VELVEREN.Win32.Agent.Entity.Ipc;

namespace EvviNo.Hub.Win32Agent.UserProcess.Business.Handlers.HandlerFactory;

public interface IResolveIpcHandler
{
    IIpcHandler? GetHandler(IpcTypes? ipcType);
    IIpcHandlerAsync? GetAsyncHandler(IpcTypes ipcType);
}
