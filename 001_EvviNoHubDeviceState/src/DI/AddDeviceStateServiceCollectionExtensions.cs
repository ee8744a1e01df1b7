/*
 * Registers the device state services as transient dependencies and returns the same collection,
 * so calls can be chained. Each TryAddTransient adds nothing if the interface is already
 * registered, so registering first keeps another implementation in place.
 */
using LanvaRen.UEM.WorkflowEngine.Interfaces.DeviceState;
using Core.Provider.Onboarding;
using System.Diagnostics.CodeAnalysis;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;

namespace EvviNo.Hub.DeviceState.DI
{
    [ExcludeFromCodeCoverage]
    public static class AddDeviceStateServiceCollectionExtensions
    {
        public static IServiceCollection AddDeviceState(this IServiceCollection serviceCollection)
        {
            // Transient lifetime means each resolve builds a new provider instance.
            serviceCollection.TryAddTransient<IDeviceStateProvider, DeviceStateProvider>();

            serviceCollection.TryAddTransient<IReadDeviceStateProvider, ReadDeviceStateProvider> ();

            serviceCollection.TryAddTransient<IOnboardingDetailProvider, OnboardingDetailProvider>();

            return serviceCollection;
        }
    }
}
