namespace EvviNo.Hub.Win32Agent.AppXBusiness.DI
{
    using VELVEREN.Win32.Utilities;
    using Microsoft.Extensions.DependencyInjection;
    using Microsoft.Extensions.DependencyInjection.Extensions;
    using System.Diagnostics.CodeAnalysis;
    using EvviNo.Hub.Win32Agent.CbLauncherIntegration;
    using EvviNo.Hub.Win32Agent.CbLauncherIntegration.Execution;
    using EvviNo.Hub.Win32Agent.CbLauncherIntegration.Settings;
    using EvviNo.Hub.Win32Agent.CbLauncherIntegration.Utilities;

    /// <summary>
    /// Dependency injection extensions for the CbLauncher integration.  This enables
    /// the CbLauncher integration classes to be resolved.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public static class CbLauncerIntegrationServiceCollectionExtensions
    {
        /// <summary>
        /// Extension method to add the CbLauncher integration to an IServiceCollection.
        /// </summary>
        /// <param name="serviceCollection">Resolved at runtime.</param>
        /// <returns>IServiceCollection with the CbLauncher integration classes added.</returns>
        public static IServiceCollection AddCbLauncherIntegration(this IServiceCollection serviceCollection)
        {
            // Registered with AddTransient rather than TryAdd, so an earlier registration of this
            // wrapper is not skipped and the last one added wins on single resolution.
            serviceCollection.AddTransient<ISuspendResumeNotificationWrapper, SuspendResumeNotificationWrapper>();
            // TryAdd keeps any ITimerTask registered before this call; the singleton lifetime
            // gives all consumers one shared timer task instance.
            serviceCollection.TryAddSingleton<ITimerTask, TimerTask>();
            serviceCollection.TryAddTransient<ICbLauncherExecutionHelper, CbLauncherExecutionHelper>();
            serviceCollection.TryAddTransient<ICbLauncherUtilityHelper, CbLauncherUtilityHelper>();
            serviceCollection.TryAddTransient<ICbLauncherSettings, CbLauncherSettings>();
            // Registered as the concrete type only, so it resolves as CbLauncherResilience and not
            // through ICbLauncherResilience.
            serviceCollection.TryAddTransient<CbLauncherResilience>();

            return serviceCollection;
        }
    }
}
