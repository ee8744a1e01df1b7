using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using VELVEREN.Win32.NortaRia.Dem.Orchestrator;
using VELVEREN.Win32.NortaRia.Dem.Parser;
using VELVEREN.Win32.NortaRia.Dem.Provider;
using VELVEREN.Win32.NortaRia.Dem.Writer;
using VELVEREN.Win32.NortaRia.Profiles.WinRT.Handlers.DEM;
using VELVEREN.Win32.Utilities.DeviceEventPublisher;
using VELVEREN.Win32.Utilities.DeviceEventPublisherContract;
using VELVEREN.Win32.NortaRia.Dem.Reporter;
using EvviNo.Hub.Storage.LiteDB.Repositories.Dem;

namespace VELVEREN.Win32.NortaRia.Dem.DI
{
    public static class DemPrivilegeElevationServiceCollectionExtensions
    {
        /// <summary>
        /// Registers all DEM Privilege Elevation related services and handlers.
        /// </summary>
        public static IServiceCollection AddDemPrivilegeElevation(this IServiceCollection services)
        {
            // Repository for DEM PE profiles (LiteDB)
            services.TryAddTransient<IDemPrivilegeElevationProfileRepository>(sp =>
            {
                var dbContext = sp.GetService<global::Provider.LiteDB.IDbContext>();
                if (dbContext == null)
                {
                    return null;
                }

                var asyncContext = dbContext.GetAsyncStorageContext();
                if (asyncContext == null)
                {
                    return null;
                }

                return asyncContext.DemPrivilegeElevationProfileRepository;
            });

            // Policy provider for DEM Privilege Elevation profiles.
            services.TryAddTransient<IDemPrivilegeElevationPolicyProvider, DemPrivilegeElevationPolicyProvider>();

            // Concrete XML writer for DEM Privilege Elevation.
            services.TryAddSingleton<IDemPrivilegeElevationXmlWriter, DemPrivilegeElevationXmlWriter>();

            // Orchestrator:
            // Handles Apply/Uninstall/Refresh DEM PE configurations.
            services.TryAddTransient<IDemPrivilegeElevationOrchestrator, DemPrivilegeElevationOrchestrator>();

            // WinRT profile parser for DEM PE profiles
            services.TryAddTransient<DemPrivilegeElevationProfileParser>();

            // Profile installer:
            // WinRT profile entry-point.
            services.TryAddTransient<DemPrivilegeElevationProfileHandler>();

            // Register DEM device event client
            services.TryAddSingleton<IDemDeviceEventClient, DemDeviceEventClient>();

            // Register DEM event reporter
            services.TryAddSingleton<IDemEventReporter, DemEventReporter>();

            return services;
        }
    }
}
