/*
 * Holds a process-wide static service provider and resolves the plugin resolver, preferring
 * Utils.PluginResolver and falling back to the container.
 */
using Microsoft.Extensions.DependencyInjection;
using System;
using EvviNo.Hub.Sdk.ClientPlatform.CommonUtilities;

namespace VELVEREN.Win32.Utilities.DI
{
    public class ServiceProviderHandle
    {
        public static IServiceProvider ServiceProvider { get; set; }
        public static IPluginResolver PluginResolver => Utils.PluginResolver ?? ServiceProvider?.GetService<IPluginResolver>();
    }
}
