using VELVEREN.Win32.Agent.Entity.Ipc;
using Microsoft.Win32;
using System;
using System.Threading.Tasks;
using EvviNo.Hub.Sdk.ClientPlatform.Api;

namespace VELVEREN.Win32.Utilities
{
    public interface IIpcHelper
    {
        IpcResponse DelegateToIpc(IpcEntity ipcEntity);

        Task<IpcResponse> DelegateToIpcAsync(IpcEntity ipcEntity);

        Task<bool> CheckAndStartIpcAsync();

        Task<string> GetValueFromHkcuRegistryAsync(string subkeyGeneral, string key);

        Task<bool> DeleteKeyFromHkcuRegistryAsync(string subkeyGeneral, string key);

        Task<bool> UpdateRegistryKeyForHkcuAsync(string subKeyGeneral, string key, string value, RegistryValueKind type);

        Task<HubResponse> HandleHubIpcRequestAsync<T>(HubMessage hubMessage, Func<IpcEntity, Task<IpcResponse>> handler);

        IpcResponse DelegateToSystemProcessIpc(IpcEntity ipcEntity);

        Task<IpcResponse> DelegateToSystemProcessIpcAsync(IpcEntity ipcEntity);
    }
}
