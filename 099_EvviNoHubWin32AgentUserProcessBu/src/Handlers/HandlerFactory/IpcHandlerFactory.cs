/*
 * Resolves IPC handlers from the service provider, using the name of the IPC type as the
 * registration key. The async lookup yields null when nothing fits, and the sync lookup falls back
 * to the unnamed handler when no type is given.
 */
namespace EvviNo.Hub.Win32Agent.UserProcess.Business.Handlers.HandlerFactory
{
    using System;
    using LanvaRen.UEM.Microsoft.DependencyInjection.Extensions;
    using VELVEREN.Win32.Agent.Entity.Ipc;
    using Microsoft.Extensions.DependencyInjection;
    using EvviNo.Hub.Win32Agent.Common.Util;

    public class IpcHandlerFactory : IResolveIpcHandler
    {
        private readonly IServiceProvider serviceProvider;

        public IpcHandlerFactory(IServiceProvider serviceProvider)
        {
            Enforce.NotNull(serviceProvider, nameof(serviceProvider));
            this.serviceProvider = serviceProvider;
        }

        public IIpcHandlerAsync GetAsyncHandler(IpcTypes ipcType)
        {
            try
            {
                return this.serviceProvider.GetService<IIpcHandlerAsync>(ipcType.ToString());
            }
            catch (Exception e) when (e is System.Collections.Generic.KeyNotFoundException || e is InvalidCastException)
            {
                // No async handler is registered under this name; the caller then asks for a sync one.
                return default;
            }
        }

        public IIpcHandler GetHandler(IpcTypes? ipcType)
        {
            if (ipcType.HasValue)
            {
                // ToString on a nullable enum that has a value gives the member name, the same key
                // the async lookup uses.
                return this.serviceProvider.GetService<IIpcHandler>(ipcType.ToString());
            }

            // With no type, the handler registered without a name is returned.
            return this.serviceProvider.GetService<IIpcHandler>();
        }
    }
}
