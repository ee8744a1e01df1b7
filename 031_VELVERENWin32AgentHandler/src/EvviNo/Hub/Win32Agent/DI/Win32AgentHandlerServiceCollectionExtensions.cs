/*
 * Registers the agent handler's sampling, interrogation, update-source and sending services on a
 * service collection in one extension method that returns the same collection for chaining. Most
 * services use TryAdd, which adds a registration only when the service type has none yet, so a
 * host that registers its own implementation first keeps it. The sample implementations are added
 * as transient ISample registrations keyed by the name of a SampleType member. A few services use
 * plain Add calls, which always append a registration.
 */
using AgentHandler.UnifiedAppSample;
using LanvaRen.UEM.DeviceSampling.Models.V2.TargetedSystemUpdates;
using LanvaRen.UEM.Microsoft.DependencyInjection.Extensions;
using LanvaRen.UEM.TimeWindow.Services;
using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.AgentHandler;
using VELVEREN.Win32.AgentHandler.BaselineV2Sample;
using VELVEREN.Win32.AgentHandler.Interrogator;
using VELVEREN.Win32.AgentHandler.Interrogator.Baseline;
using VELVEREN.Win32.AgentHandler.Interrogator.Bios;
using VELVEREN.Win32.AgentHandler.Interrogator.Bitlocker;
using VELVEREN.Win32.AgentHandler.Interrogator.Oem;
using VELVEREN.Win32.AgentHandler.Interrogator.Sender;
using VELVEREN.Win32.AgentHandler.Interrogator.TimeWindow;
using VELVEREN.Win32.AgentHandler.Interrogator.UnmanagedAppList;
using VELVEREN.Win32.AgentHandler.Interrogator.WindowsDeviceStatus;
using VELVEREN.Win32.AgentHandler.Interrogator.WindowsInformation;
using VELVEREN.Win32.AgentHandler.Interrogator.WindowsSecurityInformation;
using VELVEREN.Win32.AgentHandler.WindowsUpdates;
using VELVEREN.Win32.AgentHandler.WindowsUpdates.DataSources;
using VELVEREN.Win32.BaselineGPO.PolicyCompliance;
using VELVEREN.Win32.Utilities;
using VELVEREN.Win32.Utilities.GenericHelper;
using VELVEREN.Win32.Utilities.Samples;
using VELVEREN.Win32.Unified.Handlers;
using VELVEREN.Win32.Unified.Helper;
using VELVEREN.Win32.Unified.Rest;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using EvviNo.Hub.Win32Agent.ClientCommunication.Client;

namespace EvviNo.Hub.Win32Agent.DI
{
    /// <summary>
    /// IServicecollection extension methods for Win32AgentHandler package
    /// </summary>
    public static class Win32AgentHandlerServiceCollectionExtensions
    {
        /// <summary>
        /// Adds Interrogator related services to service collection
        /// </summary>
        /// <param name="serviceCollection">Service Collection</param>
        public static IServiceCollection AddInterrogatorToCollection(this IServiceCollection serviceCollection)
        {
            // Senders are transient, so each resolution gets a new instance, while the factories,
            // caches and helpers below are singletons shared for the lifetime of the root
            // provider.
            serviceCollection.TryAddTransient<ISampleSender, SampleSender>();
            serviceCollection.TryAddTransient<ISampleSenderV2, SampleSenderV2>();
            serviceCollection.TryAddSingleton<ISampleMessageFactory, SampleMessageFactory>();
            serviceCollection.TryAddSingleton<ISampleSenderBusiness, SampleSenderBusiness>();
            serviceCollection.TryAddSingleton<IDcimCache, DcimCache>();
            serviceCollection.TryAddSingleton<IBiosPasswordHelper, BiosPasswordHelper>();
            serviceCollection.TryAddSingleton<IConfigurationPackageService, ConfigurationPackageService>();
            serviceCollection.TryAddSingleton<IBiosSample, BiosSample>();
            serviceCollection.TryAddSingleton<IBiosData, BiosData>();
            serviceCollection.TryAddSingleton<ITimeWindowService, TimeWindowService>();
            serviceCollection.TryAddSingleton<IIniFileParser, IniFileParser>();
            serviceCollection.TryAddSingleton<IDcuActivityLogReader, DcuActivityLogReader>();
            serviceCollection.TryAddSingleton<IDeviceGuardData, DeviceGuardData>();
            serviceCollection.TryAddSingleton<IBiosAttestationProcessor, BiosAttestationProcessor>();
            serviceCollection.TryAddSingleton<IBiosAttestationResponseHelper, BiosAttestationResponseHelper>();
            serviceCollection.TryAddSingleton<IPersistenceStatusProcessor, PersistenceStatusProcessor>();
            // This is registered by its concrete type only, so consumers must request
            // BiosVerificationPartialSampleSenderBusiness itself rather than an interface.
            serviceCollection.TryAddSingleton<BiosVerificationPartialSampleSenderBusiness>();
            serviceCollection.TryAddSingleton<IOemUpdateSample, OemUpdateSample>();
            serviceCollection.TryAddSingleton<IDeviceCapabilitySample, DeviceCapabilitySample>();
            serviceCollection.TryAddSingleton<ICustomAttributeSample, CustomAttributeSample>();
            serviceCollection.TryAddSingleton<IDiskEncryptionSample, DiskEncryptionSample>();
            serviceCollection.TryAddSingleton<IApplicationListSample, ApplicationListSample>();
            serviceCollection.TryAddSingleton<IThirdPartyProviderExtractor, ThirdPartyProviderExtractor>();
            serviceCollection.TryAddSingleton<IWindowsSecurityInformationSample, WindowsSecurityInformationSample>();
            serviceCollection.TryAddSingleton<IWindowsDeviceStatusSample, WindowsDeviceStatusSample>();
            serviceCollection.TryAddSingleton<IDeviceInformationSample, DeviceInformationSample>();
            serviceCollection.TryAddSingleton<ICertificateListSample, CertificateListSample>();
            serviceCollection.TryAddSingleton<IPolicyListSample, PolicyListSample>();
            serviceCollection.TryAddSingleton<IPolicyProductListSample, PolicyProductListSample>();
            serviceCollection.TryAddSingleton<ITimeWindowSample, TimeWindowSample>();
            serviceCollection.TryAddSingleton<IIntelEmaSample, IntelEmaSample>();
            serviceCollection.TryAddSingleton<IBaselineSample, BaselineSample>();
            serviceCollection.TryAddSingleton<IBiosVerificationPartialSample, BiosVerificationPartialSample>();
            serviceCollection.TryAddSingleton<IDellDdpeSample, DellDdpeSample>();
            serviceCollection.TryAddSingleton<ISidHelper, SidHelper>();
            serviceCollection.TryAddSingleton<ILsaHelper, LsaHelper>();
            serviceCollection.TryAddSingleton<IDcuHelper, DcuHelper>();
            serviceCollection.TryAddSingleton<ISampleFactory, SampleFactory>();

            // Each key is the SampleType member name produced by string interpolation, for example
            // WindowsUpdates, which lets one ISample be chosen per sample type; all of these calls
            // pass overwriteExistingMapping: true.
            serviceCollection.AddTransient<ISample, WindowsUpdateSample>($"{SampleType.WindowsUpdates}",
               overwriteExistingMapping: true);
            serviceCollection.AddTransient<ISample, BaselineV2Sample>($"{SampleType.BaselineV2}",
               overwriteExistingMapping: true);
            serviceCollection.AddTransient<ISample, WindowsInformationSample>($"{SampleType.WindowsInformation}",
                overwriteExistingMapping: true);
            serviceCollection.AddTransient<ISample, WindowsServerFeaturesSample>($"{SampleType.WindowsServerFeatures}",
                overwriteExistingMapping: true);
            serviceCollection.AddTransient<ISample, WindowsServicesSample>($"{SampleType.WindowsServices}",
                overwriteExistingMapping: true);
            // The same sender class is registered twice, here as the keyed ISample for
            // TargetedSystemUpdates and next as ISelectiveTargetedSystemUpdateSampleSender; both
            // are transient, so the two routes hand out separate instances.
            serviceCollection.AddTransient<ISample, global::AgentHandler.TargetedSystemUpdateSample.TargetedSystemUpdateSampleSender>($"{SampleType.TargetedSystemUpdates}",
                overwriteExistingMapping: true);
            serviceCollection.AddTransient<global::AgentHandler.TargetedSystemUpdateSample.ISelectiveTargetedSystemUpdateSampleSender,
                global::AgentHandler.TargetedSystemUpdateSample.TargetedSystemUpdateSampleSender>();
            // Plain AddTransient appends even if a builder is already registered, and resolving a
            // single service uses the last registration, so this one takes precedence over an
            // earlier one.
            serviceCollection.AddTransient<global::AgentHandler.TargetedSystemUpdateSample.ITargetedSystemUpdateSampleBuilder,
                global::AgentHandler.TargetedSystemUpdateSample.TargetedSystemUpdateSampleBuilder>();
            // TryAddTransient here keeps any collection sender the host registered earlier.
            serviceCollection.TryAddTransient<IInterrogatorCollectionSender, InterrogatorCollectionSender>();
            // The three update sources are appended in order, so resolving
            // IEnumerable<IWindowsUpdateSource> yields WuaUpdateSource, DismUpdateSource and
            // WmiUpdateSource in that order, while resolving a single IWindowsUpdateSource gives
            // WmiUpdateSource.
            serviceCollection.AddTransient<IWindowsUpdateSource, WuaUpdateSource>();
            serviceCollection.AddTransient<IWindowsUpdateSource, DismUpdateSource>();
            serviceCollection.AddTransient<IWindowsUpdateSource, WmiUpdateSource>();
            serviceCollection.TryAddTransient<IWindowsUpdateSampleSanitizer, WindowsUpdateSampleSanitizer>();
            // The update session wrapper is a singleton, so every transient consumer that receives
            // it shares one instance.
            serviceCollection.TryAddSingleton<IUpdateSessionWrapper, UpdateSessionWrapper>();
            // The BitLocker helper and the unified app sender use plain AddTransient, so they are
            // registered again even if the host already added them, and the last registration is
            // the one injected.
            serviceCollection.AddTransient<IBitLockerEncryptionHelper, BitLockerEncryptionHelper>();
            serviceCollection.AddTransient<IUnifiedAppSampleSender, UnifiedAppSampleSender>();

            // Returning the collection allows further registration calls to be chained.
            return serviceCollection;
        }
    }
}
