/*
 * Registers the device management provider as a singleton, choosing between a registry-backed mock
 * and the real provider by a boolean feature flag that defaults to false.
 */
using VELVEREN.Win32.Utilities.FeatureHelper;
using VELVEREN.Win32.Utilities.RegistryManager;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using EvviNo.Hub.Device.Management.Providers;
using EvviNo.Hub.Device.Management.WinMock.Providers;
using EvviNo.Hub.Logging;

namespace EvviNo.Hub.Device.Management.WinMock.Extensions
{
    public static class DeviceWinManagementExtensions
    {
        public static IServiceCollection AddDeviceManagement(this IServiceCollection serviceCollection)
        {
            // TryAdd keeps any provider already registered, and the factory runs once on first
            // resolution, so later flag changes don't switch providers.
            serviceCollection.TryAddSingleton<IDeviceManagementProvider>(sp =>
                (sp.GetService<IFeatureHelperInternal>().GetFeatureKeyValue<bool>("Feature.MockDeviceManagement", false))
                    ? new DeviceManagementProviderMock(sp.GetService<IRegistryManager>(),Log.CreateLogger<DeviceManagementProviderMock>())
                    : new DeviceManagementProvider());

            return serviceCollection;
        }
    }
}
