/*
 * Resolves hub message handlers from the dependency injection container kept since construction.
 * GetHandler(string) looks a handler up by the given key through an imported extension, and
 * GetHandler<T>() resolves the data handler registered for type T.
 */
using LanvaRen.UEM.Microsoft.DependencyInjection.Extensions;
using Microsoft.Extensions.DependencyInjection;
using System;

namespace EvviNo.Hub.Win32Agent.Business.HubHandlers
{
    public class HubMessageHandlerFactory : IHubMessageHandlerFactory
    {
        internal IServiceProvider serviceProvider { get; set; }

        public HubMessageHandlerFactory(IServiceProvider serviceProvider)
        {
            this.serviceProvider = serviceProvider;
        }

        public IHubMessageHandler GetHandler(string handlerType)
        {
            return serviceProvider.GetService<IHubMessageHandler>(handlerType);
        }

        public IHubDataHandler<T> GetHandler<T>()
        {
            return serviceProvider.GetService<IHubDataHandler<T>>();
        }
    }
}
