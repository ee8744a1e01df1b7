/*
 * Registers a named "DeviceServices" HttpClient whose outgoing requests pass through
 * ConsoleDelegatingHandler.
 */
using System;
using Microsoft.Extensions.DependencyInjection;
using EvviNo.Hub.Sdk.Http.DelegatingHandlers;

namespace EvviNo.Hub.Sdk.Console
{
    public static class ConsoleHttpClientRegistration
    {
        public static IServiceCollection AddConsoleHttpClient(this IServiceCollection serviceCollection)
        {
            // AddHttpMessageHandler resolves the handler from the container, so it must be
            // registered; transient gives each built handler pipeline its own instance.
            serviceCollection.AddTransient<ConsoleDelegatingHandler>();
            serviceCollection.AddHttpClient("DeviceServices").AddHttpMessageHandler<ConsoleDelegatingHandler>();
            return serviceCollection;
        }
    }
}
