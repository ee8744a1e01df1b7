using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;

namespace EvviNo.Hub.Win32Agent.IntelCloudIntegration.DI
{
    /// <summary>
    /// Registers the Intel cloud integration.
    /// </summary>
    public static class IntelCloudServiceCollectionExtensions
    {
        /// <summary>
        /// Registers the Intel client wrapper factory and the helper that runs the Intel modules
        /// (the command processor and the native enrollment helper use these).
        /// </summary>
        public static IServiceCollection AddCommonIntelCloudServicesToCollection(this IServiceCollection serviceCollection)
        {
            serviceCollection.TryAddSingleton<IIntelClientWrapperFactory, IntelClientWrapperFactory>();
            serviceCollection.TryAddTransient<IIntelClientHelper, IntelClientHelper>();
            return serviceCollection;
        }

        /// <summary>
        /// Registers the Intel cloud services of the agent service.
        /// </summary>
        public static IServiceCollection AddIntelCloudServicesToCollection(this IServiceCollection serviceCollection)
        {
            return serviceCollection.AddCommonIntelCloudServicesToCollection();
        }
    }
}
