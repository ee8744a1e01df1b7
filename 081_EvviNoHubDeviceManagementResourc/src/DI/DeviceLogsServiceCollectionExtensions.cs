/*
 * Registers the device log sender so callers can resolve ISendDeviceLogs.
 */
namespace EvviNo.Hub.DeviceManagementResources.DI;

using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using VELVEREN.Win32.Unified.Rest;
using VELVEREN.Win32.Unified.Handlers;
using EvviNo.Hub.DeviceManagementResources.DeviceLogs;


public static class DeviceLogsServiceCollectionExtensions
{
    public static IServiceCollection AddDeviceLogsServices(this IServiceCollection services)
    {
        // TryAdd keeps any earlier ISendDeviceLogs registration; each resolution gets a new
        // sender.
        services.TryAddTransient<ISendDeviceLogs, DeviceLogsSender>();
        return services;
    }
}
