using LanvaRen.UEM.Microsoft.DependencyInjection.Extensions;
using LanvaRen.UEM.TimeWindow.Extensions;
using LanvaRen.UEM.WorkflowEngine.Interfaces;

using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;

using EvviNo.Hub.DeviceManagementResources.DI;
using EvviNo.Hub.Win32Agent.TimeWindow.Providers;
using EvviNo.Hub.Win32Agent.TimeWindow.ResourceHandler;
using EvviNo.Hub.Win32Agent.TimeWindow.Workflow.ChoiceValueProviders;

namespace EvviNo.Hub.Win32Agent.TimeWindow.Extensions
{
    /// <summary>
    /// IServiceCollection extensions for Time Window.
    /// </summary>
    public static class ServiceCollectionExtensions
    {
        /// <summary>
        /// These names are the keys that workflow choice steps use to find these providers, so
        /// renaming them breaks any workflow that refers to them.
        /// </summary>
        private const string IsInTimeWindowChoiceValueProviderName = "Device.IsInTimeWindow";
        private const string IsNotInTimeWindowChoiceValueProviderName = "Device.IsNotInTimeWindow";

        /// <summary>
        /// Registers the dependencies of time window library.
        /// </summary>
        /// <param name="serviceCollection">The service collection from Dependency Injection (DI).</param>
        public static void AddTimeWindow(this IServiceCollection serviceCollection)
        {
            // Adds Device Management Resource service
            serviceCollection.AddDeviceManagementResources();

            // Configure time window choice value providers
            serviceCollection.AddTimeWindowToWorkflowEngine();

            // Add ram time window defaults
            serviceCollection.AddTimeWindowDefaults();

            // Add provider (time window payload) to download time window payload for a given resource GUID
            serviceCollection.TryAddTransient<ITimeWindowPayloadProvider, TimeWindowPayloadProvider>();

            // Add handler (for resource) to update time window payload
            serviceCollection.TryAddTransient<ITimeWindowHandler, TimeWindowHandler>();
        }

        /// <summary>
        /// Add Time Window specific choice value providers as a transient service to the workflow engine.
        /// </summary>
        /// <param name="serviceCollection">Collection of all services.</param>
        public static void AddTimeWindowToWorkflowEngine(this IServiceCollection serviceCollection)
        {
            // AddTransient here is the library's named overload; the name ties the provider to its
            // key while both share the IChoiceValueProvider service type.
            serviceCollection.AddTransient<IChoiceValueProvider, IsInTimeWindowChoiceValueProvider>(
                IsInTimeWindowChoiceValueProviderName, true);

            serviceCollection.AddTransient<IChoiceValueProvider, IsNotInTimeWindowChoiceValueProvider>(
                IsNotInTimeWindowChoiceValueProviderName, true);
        }
    }
}
