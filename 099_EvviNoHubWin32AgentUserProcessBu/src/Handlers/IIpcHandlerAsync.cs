/*
 * Asynchronous counterpart of IIpcHandler; the response arrives through the returned task.
 */
using System.Threading.Tasks;
using VELVEREN.Win32.Agent.Entity.Ipc;

namespace EvviNo.Hub.Win32Agent.UserProcess.Business.Handlers;

public interface IIpcHandlerAsync
{
    Task<IpcResponse> ProcessRequestAsync(IpcEntity ipcEntity);
}
