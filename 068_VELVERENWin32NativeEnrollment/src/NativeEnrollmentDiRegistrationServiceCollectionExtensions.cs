/*
 * Registers the native enrollment pieces in a dependency injection container: the page resolver,
 * the localized string resource, the enrollment pages and controls, the device management
 * enrollment handler, and the registration and registry helpers. Most lines use TryAdd, so a
 * service type that an earlier module already registered keeps its existing registration. The
 * caller gets the same collection back so further registrations can be chained.
 */
using VELVEREN.Win32.NativeEnrollment.Helper;
using VELVEREN.Win32.NativeEnrollment.Pages;
using VELVEREN.Win32.ProjectResources;
using VELVEREN.Win32.Utilities;
using VELVEREN.Win32.Utilities.MDMRegistration;
using VELVEREN.Win32.Utilities.RegistryManager;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;

namespace VELVEREN.Win32.NativeEnrollment;

/// <summary>
/// Extends onto <see cref="IServiceCollection"/>
/// </summary>
public static class NativeEnrollmentDiRegistrationServiceCollectionExtensions
{
    /// <summary>
    /// <para>Invokes <see cref="IServiceCollection.TryAddSingleton{TService}(IServiceCollection, TService)"/></para>
    /// <para>Invokes <see cref="IServiceCollection.TryAddTransient"/></para>
    /// </summary>
    /// <param name="serviceCollection">Whose services needs to be implemented</param>
    /// <returns><see cref="IServiceCollection"/> with services implemented</returns>
    public static IServiceCollection AddNativeEnrollmentDependencies(this IServiceCollection serviceCollection)
    {
        // Unlike the lines below, this uses AddTransient, so it appends a registration even when
        // one already exists; resolving a single IPageResolver then yields the last one added. The
        // factory passes the provider in so the resolver can build pages from the container.
        serviceCollection.AddTransient<IPageResolver>(serviceProvider => new PageResolver(serviceProvider));
        // One shared instance, so every page and control built from the container reads strings
        // through the same resource object.
        serviceCollection.TryAddSingleton<GlobalizationResource>();
        serviceCollection.TryAddTransient<MasterPage>();
        serviceCollection.TryAddTransient<BitlockerToGoPage>();
        serviceCollection.TryAddTransient<PasswordTextBox>();
        serviceCollection.TryAddTransient<IDmEnrollmentHandler, DmEnrollmentHandler>();
        serviceCollection.TryAddSingleton<IRegistrationWrapper, RegistrationWrapper>();
        serviceCollection.TryAddSingleton<IRegistryHelper, RegistryHelper>();
        return serviceCollection;
    }
}
