using System;
using System.Collections.Generic;
using LanvaRen.UEM.Microsoft.DependencyInjection.Extensions;
using Microsoft.Extensions.DependencyInjection;
using EvviNo.Hub.Sdk.Validation;
using EvviNo.IntelligentHub.Modules.HubClientCommunicationPlatform.Logic.HubMessageHandlers;

namespace EvviNo.IntelligentHub.Modules.HubClientCommunicationPlatform.Logic.DI
{
    /// <summary>
    /// Resolve hub handlers
    /// </summary>
    public class HubMessageHandlerFactory : IHubMessageHandlerFactory
    {
        /// <summary>
        /// Caches resolved handlers per type name; access is synchronized by locking
        /// on the dictionary itself.
        /// </summary>
        private readonly Dictionary<string, IHubMessageHandler> hubMessageHandlers = new Dictionary<string, IHubMessageHandler>();
        
        public HubMessageHandlerFactory(System.IServiceProvider provider)
        {
            // Fails at construction when no provider is given, instead of on the first lookup.
            Validator.ValidateObject(provider, nameof(provider));
            Provider = provider;
        }

        /// <summary>
        /// Get or Set Service Provider
        /// </summary>
        internal System.IServiceProvider Provider { get; set; }

        /// <summary>
        /// Get handler from di container
        /// </summary>
        /// <param name="handlerType"></param>
        /// <returns></returns>
        public IHubMessageHandler GetHandler(string handlerType)
        {
            lock (hubMessageHandlers)
            {
                if(hubMessageHandlers.TryGetValue(handlerType, out var handler))
                {
                    return handler;
                }

                // A missing registration is cached as well, so later calls for the same name return it
                // without asking the provider again.
                handler = Provider.GetService<IHubMessageHandler>(handlerType);
                hubMessageHandlers[handlerType] = handler;
                return handler;
            }
        }

        /// <summary>
        /// Data handlers are not cached; each call goes to the provider, which returns the
        /// registered singleton.
        /// </summary>
        public IHubDataHandler<T> GetHandler<T>()
        {
            return Provider.GetService<IHubDataHandler<T>>();
        }
    }
}
