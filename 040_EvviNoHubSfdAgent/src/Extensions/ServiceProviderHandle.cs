/*
 * Static holder for a process-wide IServiceProvider. PluginResolver returns Utils.PluginResolver
 * when that isn't null, otherwise resolves one from ServiceProvider, and returns null if neither
 * is available.
 */
using System;
using Microsoft.Extensions.DependencyInjection;
using EvviNo.Hub.Sdk.ClientPlatform.CommonUtilities;

namespace EvviNo.Hub.SfdAgent.Extensions
{
    public static class ServiceProviderHandle
    {
        public static IServiceProvider ServiceProvider { get; set; }
        public static IPluginResolver PluginResolver
        {
            get => Utils.PluginResolver ?? ServiceProvider?.GetService<IPluginResolver>();
        }
    }
}
