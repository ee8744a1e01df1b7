/*
 * Registers the device sensor business services with the dependency injection container.
 * AddDeviceSensorServiceBusinessToCollection adds DeviceSensorFacadeStartup and then calls
 * AddCommonDeviceSensorServiceBusinessToCollection, which adds the shared set. Every call uses
 * TryAdd, so a registration made earlier for the same service type wins, and calling either method
 * twice adds nothing new. The facade is transient and every other registration here is a
 * singleton.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using EvviNo.WUA.DeviceSensor.Business.Interfaces;
using EvviNo.WUA.DeviceSensor.Business.DeviceSensorSampleSender;
using EvviNo.WUA.DeviceSensor.Business.DeviceSensorSampleEvaluator;
using EvviNo.WUA.DeviceSensor.Business.SensorDataSync;
using EvviNo.WUA.DeviceSensor.Business.Interfaces.SensorDataSync;

namespace EvviNo.WUA.DeviceSensor.Business.DI
{
    public static class DeviceSensorBusinessServiceCollectionExtensions
    {
        public static IServiceCollection AddDeviceSensorServiceBusinessToCollection(this IServiceCollection serviceCollection)
        {
            // The startup class is registered only in this full variant. Callers that want the
            // services without it can use the common method directly.
            serviceCollection.TryAddSingleton<DeviceSensorFacadeStartup>();
            return serviceCollection.AddCommonDeviceSensorServiceBusinessToCollection();
        }

        public static IServiceCollection AddCommonDeviceSensorServiceBusinessToCollection(this IServiceCollection serviceCollection)
        {
            serviceCollection.TryAddSingleton<ISensorRegistryManager, SensorRegistryManager>();
            serviceCollection.TryAddSingleton<ISensorUserContextProvider, SensorUserContextProvider>();
            serviceCollection.TryAddSingleton<IDeviceSensorWipeService, DeviceSensorWipeService>();
            // Transient, so each resolution gets a new facade. The singletons it depends on are
            // still shared across those facades.
            serviceCollection.TryAddTransient<IDeviceSensorFacade, DeviceSensorFacade>();

            serviceCollection.TryAddSingleton<ISensorDataOrchestrator, SensorDataOrchestrator>();

            serviceCollection.TryAddSingleton<IProcessMetadata, MetadataProcessor>();
            serviceCollection.TryAddSingleton<IDesiredStateCalculator, DesiredStateCalculator>();
            serviceCollection.TryAddSingleton<ISensorDefinitionQuery, SensorDefinitionQuery>();
            serviceCollection.TryAddSingleton<ISensorMetaDataQuery, SensorMetadataQuery>();

            serviceCollection.TryAddSingleton<ISampleServiceGateway, SampleServiceGateway>();

            serviceCollection.TryAddSingleton<IDeviceSensorPersistenceTimer, DeviceSensorPersistenceTimer>();
            serviceCollection.TryAddSingleton<IDeviceSensorExecutor, DeviceSensorPowerShellExecutor>();
            serviceCollection.TryAddSingleton<IDeviceSensorEvaluator, DeviceSensorEvaluator>();
            serviceCollection.TryAddSingleton<IDeltaCalculator, DeltaCalculator>();

            // Both senders are registered under their own class, with no interface mapping here.
            // Consumers must ask for the concrete type to receive them.
            serviceCollection.TryAddSingleton<DeviceSensorSampleSender.DeviceSensorSampleSender>();
            serviceCollection.TryAddSingleton<DeviceSensorPatchSender>();

            return serviceCollection;
        }
    }
}
