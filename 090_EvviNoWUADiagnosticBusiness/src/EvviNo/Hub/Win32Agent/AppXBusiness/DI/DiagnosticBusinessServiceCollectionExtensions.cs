/*
 * Registers the diagnostic business services in the dependency-injection container. Collector
 * types are registered from the executing assembly with a transient lifetime. Each other service
 * is added with TryAdd, so a registration already present for the same interface is kept. Only the
 * enrollment handler and DiagnoseDevice are singletons; the rest are transient, and a new instance
 * is built on each resolve.
 */
using System.Diagnostics.CodeAnalysis;
using LanvaRen.UEM.Microsoft.DependencyInjection.Extensions;
using VELVEREN.Win32.Unified.Diagnostic;
using VELVEREN.Win32.Utilities.MDMRegistration;
using VELVEREN.Win32.Utilities.RegistryProvider;
using VELVEREN.Win32.Utilities.WMI;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using EvviNo.WUA.Diagnostic.Business;
using EvviNo.WUA.Diagnostic.Business.DeviceEnvironment.Helper;
using EvviNo.WUA.Diagnostic.Business.DeviceEventLog.Helper;
using EvviNo.WUA.Diagnostic.Business.DeviceRegistry.Helper;
using EvviNo.WUA.Diagnostic.Business.DeviceStatus;
using EvviNo.WUA.Diagnostic.Business.DeviceStatus.Helper;
using EvviNo.WUA.Diagnostic.Business.LogAggregator;
using EvviNo.WUA.Diagnostic.Business.Parser;
using EvviNo.WUA.Diagnostic.Business.Reports;

namespace EvviNo.Hub.Win32Agent.AppXBusiness.DI
{
    [ExcludeFromCodeCoverage]
    public static class DiagnosticBusinessServiceCollectionExtensions
    {
        public static IServiceCollection AddDiagnosticBusiness(this IServiceCollection serviceCollection)
        {
            // The assembly holding this class is the one handed to RegisterType, so only
            // IDiagnosticCollector implementations compiled into it are candidates.
            var handlers = System.Reflection.Assembly.GetExecutingAssembly();

            serviceCollection.RegisterType(typeof(IDiagnosticCollector),
                new[] { handlers },
                ServiceLifetime.Transient);

            serviceCollection.TryAddTransient<IDiagnosticXmlParser, DiagnosticXmlParser>();
            serviceCollection.TryAddTransient<IEventLogCollectionHelper, EventLogCollectionHelper>();
            serviceCollection.TryAddTransient<IRegistryCollectionHelper, RegistryCollectionHelper>();
            serviceCollection.TryAddTransient<IEnvironmentCollectionHelper, EnvironmentCollectionHelper>();
            serviceCollection.TryAddTransient<IWmiHelper, WmiHelper>();
            serviceCollection.TryAddTransient<IWindowsServiceStatus, WindowsServiceStatus>();
            // As a singleton, one enrollment handler is shared by every transient service that
            // depends on it.
            serviceCollection.TryAddSingleton<IDmEnrollmentHandler, DmEnrollmentHandler>();
            serviceCollection.TryAddTransient<IRegistrationWrapper, RegistrationWrapper>();
            serviceCollection.TryAddTransient<IStatusFinder, StatusFinder>();
            serviceCollection.TryAddTransient<IReport, DeviceStatusReport>();
            serviceCollection.TryAddTransient<IRegistryProvider, RegistryProvider>();
            serviceCollection.TryAddTransient<IAggregator, Aggregator>();
            serviceCollection.TryAddTransient<IDiagnosticHandler, DiagnosticHandler>();

            // DiagnoseDevice is a singleton, so the transient IDiagnosticHandler it receives is
            // resolved once and kept for the container's lifetime.
            serviceCollection.TryAddSingleton<IDiagnoseDevice, DiagnoseDevice>();

            return serviceCollection;
        }
    }
}
