/*
 * Registers the agent's Win32 services, wrappers and helpers in a
 * Microsoft.Extensions.DependencyInjection service collection, in layered groups. The entry points
 * nest: AddWin32Utilities calls AddCommonWin32Utilities, which calls AddWin32UtilitiesMinimum,
 * which calls AddWin32UtilitiesCore; AddCommonUtil and AddRestClientUtils come last. Almost every
 * call is a TryAdd, which adds a registration only if the service type has none yet. The first
 * registration of a type therefore wins, and call order decides which implementation and lifetime
 * apply. Some services are forwarded to another registration or built by hand in factory lambdas,
 * which run only when the service is first resolved.
 */
using System.Net;
using System.Net.Http;
using LanvaRen.UEM.Microsoft.DependencyInjection.Extensions;
using VELVEREN.Win32.Unified.API;
using VELVEREN.Win32.Unified.AgentAuthentication;
using VELVEREN.Win32.Unified.CertificateWrapper;
using VELVEREN.Win32.Unified.Handlers;
using VELVEREN.Win32.Unified.GoogleEv;
using VELVEREN.Win32.Unified.Hmac;
using VELVEREN.Win32.Unified.Hub.EnrollmentMode;
using VELVEREN.Win32.Unified.MultiUser;
using VELVEREN.Win32.Unified.Profiles;
using VELVEREN.Win32.Unified.Helper;
using VELVEREN.Win32.Unified.DeviceEventPublisher;
using VELVEREN.Win32.Unified.Rest;
using VELVEREN.Win32.Utilities;
using VELVEREN.Win32.Utilities.AdvancedRemoteManagement;
using VELVEREN.Win32.Utilities.ApplicationDetailsProvider;
using VELVEREN.Win32.Utilities.Bitsadmin;
using VELVEREN.Win32.Utilities.Cellular;
using VELVEREN.Win32.Utilities.CertificateWrapper;
using VELVEREN.Win32.Utilities.DmScheduler;
using VELVEREN.Win32.Utilities.DownloadFileHelper;
using VELVEREN.Win32.Utilities.GenericHelper;
using VELVEREN.Win32.Utilities.Hmac;
using VELVEREN.Win32.Utilities.OfflineDomainJoin;
using VELVEREN.Win32.Utilities.Platforms.Windows.CommandExecutionHelper;
using VELVEREN.Win32.Utilities.CryptoHelper;
using VELVEREN.Win32.Utilities.Platforms.Windows.DeferredEnrollment;
using VELVEREN.Win32.Utilities.Platforms.Windows;
using VELVEREN.Win32.Utilities.Platforms.Windows.Environment;
using VELVEREN.Win32.Utilities.Platforms.Windows.GenericHelper;
using VELVEREN.Win32.Utilities.Platforms.Windows.Wrapper.Abstract;
using VELVEREN.Win32.Utilities.DeviceCapability;
using VELVEREN.Win32.Utilities.DeviceEventPublisher;
using VELVEREN.Win32.Utilities.DeviceEventPublisherContract;
using VELVEREN.Win32.Utilities.EnrollmentStatusManager;
using VELVEREN.Win32.Utilities.DeviceInformationProvider;
using VELVEREN.Win32.Utilities.DeviceSettingsProvider;
using VELVEREN.Win32.Utilities.EventAggregator;
using VELVEREN.Win32.Utilities.EventDiagnostics;
using VELVEREN.Win32.Utilities.EventManager;
using VELVEREN.Win32.Utilities.FeatureHelper;
using VELVEREN.Win32.Utilities.FeaturePipes;
using VELVEREN.Win32.Utilities.FeaturePipes.Interfaces;
using VELVEREN.Win32.Utilities.FileSignatureValidator;
using VELVEREN.Win32.Utilities.FileWatcher;
using VELVEREN.Win32.Utilities.Flags;
using VELVEREN.Win32.Utilities.FocusedEnrollment;
using VELVEREN.Win32.Utilities.RefreshToken;
using VELVEREN.Win32.Utilities.HashValidator;
using VELVEREN.Win32.Utilities.Helper;
using VELVEREN.Win32.Utilities.Hub;
using VELVEREN.Win32.Utilities.MDMRegistration;
using VELVEREN.Win32.Utilities.MSI;
using VELVEREN.Win32.Utilities.NetworkHelper;
using VELVEREN.Win32.Utilities.OverrideConfig;
using VELVEREN.Win32.Utilities.Pipes;
using VELVEREN.Win32.Utilities.PrivacySetting;
using VELVEREN.Win32.Utilities.ProcessStartHelper;
using VELVEREN.Win32.Utilities.Platforms.Windows.Wrapper.Implementation;
using VELVEREN.Win32.Utilities.Powershell;
using VELVEREN.Win32.Utilities.ProxyHelper;
using VELVEREN.Win32.Utilities.RebootManagement.Interfaces;
using VELVEREN.Win32.Utilities.RegistrationStatus;
using VELVEREN.Win32.Utilities.RegistryProvider;
using VELVEREN.Win32.Utilities.RegistryManager;
using VELVEREN.Win32.Utilities.SeededResourcesCacheManager;
using VELVEREN.Win32.Utilities.SecurityManager;
using VELVEREN.Win32.Utilities.ServerVersion;
using VELVEREN.Win32.Utilities.ServiceInstall;
using VELVEREN.Win32.Utilities.SID;
using VELVEREN.Win32.Utilities.SilentEnrollmentHelper;
using VELVEREN.Win32.Utilities.SetFlagsOnTsStartup;
using VELVEREN.Win32.Utilities.Time;
using VELVEREN.Win32.Utilities.UDID;
using VELVEREN.Win32.Utilities.UnifiedAppSample;
using VELVEREN.Win32.Utilities.UserInfo;
using VELVEREN.Win32.Utilities.Wrapper.Abstract;
using VELVEREN.Win32.Utilities.Wrapper.Implementation;
using VELVEREN.Win32.Utilities.WindowsServicesManagement;
using VELVEREN.Win32.Utilities.WMI;
using VELVEREN.Win32.Utilities.RuntimeWrapper;
using VELVEREN.Win32.Utilities.TSU;
using VELVEREN.Win32.Utilities.RebootManagement;
using Core.Business;
using Core.Provider;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using EvviNo.Hub.Common;
using EvviNo.Hub.Device.Management.Providers;
using EvviNo.Hub.Logging;
using EvviNo.Hub.Win32Agent.ClientApi.Util;
using EvviNo.Hub.Win32Agent.Common.Rest;
using EvviNo.Hub.Win32Agent.Common.Serializer;
using EvviNo.WUA.Diagnostic.Business.DeviceStatus.State;
using VELVEREN.Win32.Utilities.Platforms.Windows.FileLockUtils;
using VELVEREN.Win32.Agent.Entity.DeviceDetails;

namespace EvviNo.Hub.Win32Agent.DI
{
    /// <summary>
    /// Holds only extension methods on IServiceCollection; each method returns the same collection
    /// so calls can be chained.
    /// </summary>
    public static class Win32UtilitiesServiceCollectionExtensions
    {
        /// <summary>
        /// Builds the fullest shared set of registrations, but without the startup types and
        /// IManageReboots, which only AddWin32Utilities adds.
        /// </summary>
        public static IServiceCollection AddCommonWin32Utilities(this IServiceCollection serviceCollection)
        {
            // Runs Minimum (and through it Core) first, so where a type is listed both there and
            // below, the earlier registration decides its implementation and lifetime.
            AddWin32UtilitiesMinimum(serviceCollection);
            // GetExecutingAssembly returns the assembly that contains this extension class, so
            // only IState types defined in that assembly are passed to the scan.
            var assembly = System.Reflection.Assembly.GetExecutingAssembly();
            // The helper from the LanvaRen DI extensions receives the assembly list and a
            // transient lifetime; the other two arguments are passed through as given.
            serviceCollection.RegisterType(typeof(IState), new[] { assembly }, ServiceLifetime.Transient, true, null);
            serviceCollection.TryAddSingleton<IAwCryptoProvider, AwCryptoProvider>();
            // AddWin32UtilitiesCore registers this type first, so to change its implementation,
            // edit the registration in that method.
            serviceCollection.TryAddSingleton<IPipeAccessSecurityProvider, PipeAccessSecurityProvider>();
            // AddWin32UtilitiesMinimum has already registered IAWDeviceID by this point, and
            // TryAdd keeps that first entry.
            serviceCollection.TryAddSingleton<IAWDeviceID, AWDeviceID>();
            serviceCollection.TryAddSingleton<IWmiHelper, WmiHelper>();
            serviceCollection.TryAddSingleton<IApiWrapper, ApiWrapper>();
            serviceCollection.TryAddSingleton<INonceHelper, NonceHelper>();
            // Transient: each resolution creates a new wrapper instance rather than sharing one.
            serviceCollection.TryAddTransient<ISuspendResumeNotificationWrapper, SuspendResumeNotificationWrapper>();
            serviceCollection.TryAddSingleton<ITimerTask, TimerTask>();
            serviceCollection.TryAddSingleton<IDmScheduler, DmScheduler>();
            // ICommandExecutionHelper and ICommandManager are also registered in
            // AddWin32UtilitiesMinimum, which runs earlier and so determines their registrations.
            serviceCollection.TryAddSingleton<ICommandExecutionHelper, CommandExecutionHelper>();
            serviceCollection.TryAddSingleton<ICommandManager, CommandManager>();
            serviceCollection.TryAddSingleton<IUserProvider, UserProvider>();
            serviceCollection.TryAddSingleton<IDeviceInformationProvider, DeviceInformationProvider>();
            serviceCollection.TryAddSingleton<IDeviceSettingsProvider, DeviceSettingsProvider>();
            serviceCollection.TryAddSingleton<IHardwareDeviceIdHelper, HardwareDeviceIdHelper>();
            serviceCollection.TryAddSingleton<IApplicationDetailsProvider, ApplicationDetailsProvider>();
            serviceCollection.TryAddSingleton<IRegistryProvider, RegistryProvider>();
            serviceCollection.TryAddSingleton<IUserRegistryLoader, UserRegistryLoader>();
            serviceCollection.TryAddSingleton<IFocusedEnrollmentLockdownService, FocusedEnrollmentLockdownService>();
            // AddWin32UtilitiesCore also registers IRegistryHelper with the same implementation,
            // and that earlier entry is the one kept.
            serviceCollection.TryAddSingleton<IRegistryHelper, RegistryHelper>();
            serviceCollection.TryAddSingleton<IProfileStatusRegistryManager, ProfileStatusRegistryManager>();
            serviceCollection.TryAddSingleton<IProfileStatusReader, ProfileStatusReader>();
            // The PowerShell and service-management helpers are transient, so each consumer gets
            // its own instance.
            serviceCollection.TryAddTransient<IPowershellExecutionHelper, PowershellExecutionHelper>();
            serviceCollection.TryAddTransient<IWindowsPowershellExecutor, WindowsPowershellExecutor>();
            serviceCollection.TryAddTransient<IWindowsServicesManagementUtility, WindowsServicesManagementUtility>();
            serviceCollection.TryAddSingleton<IAgentSettingsHandler, ProtectionAgentAgentSettingsHandler>();
            serviceCollection.TryAddSingleton<ITpmHelper, TpmHelper>();
            serviceCollection.TryAddSingleton<IInstallHelper, InstallHelper>();
            serviceCollection.TryAddSingleton<ISetFlagsOnTsStartup, SetFlagsOnTsStartup>();
            // Registered under the concrete class, so consumers must depend on PasscodeHelper
            // itself; no interface resolves to it.
            serviceCollection.TryAddSingleton<PasscodeHelper, PasscodeHelper>();
            serviceCollection.TryAddSingleton<IBiosPasswordHelper, BiosPasswordHelper>();
            serviceCollection.TryAddSingleton<IBiosPasswordFacade, BiosPasswordFacade>();
            serviceCollection.TryAddSingleton<IPrivacySetting, PrivacySetting>();
            serviceCollection.TryAddSingleton<IDeviceEventsPublisherToConsole, DeviceEventsPublisherToConsole>();
            serviceCollection.TryAddSingleton<IDemDeviceEventClient, DemDeviceEventClient>();
            serviceCollection.TryAddSingleton<IStepUpEnrollmentDeviceEventClient, StepUpEnrollmentDeviceEventClient>();
            serviceCollection.TryAddSingleton<IAgentAuthentication, AgentAuthentication>();
            serviceCollection.TryAddSingleton<INetworkHelper, NetworkHelper>();
            serviceCollection.TryAddTransient<IPerformBitsRegistryOperation, BitsRegistryOperation>();
            serviceCollection.TryAddTransient<IExecuteBitsAdmin, BitsExecutor>();
            serviceCollection.TryAddTransient<IGetInetProxyConfig, InetProxyConfigHandler>();
            serviceCollection.TryAddTransient<IProvideHubServiceTenantInfo, HubServiceTenantInfo>();
            serviceCollection.TryAddSingleton<IFileSystemAccessController, FileSystemAccessController>();
            // Third listing of IPipeAccessSecurityProvider; the Core registration runs first and
            // is the one in force.
            serviceCollection.TryAddSingleton<IPipeAccessSecurityProvider, PipeAccessSecurityProvider>();
            serviceCollection.TryAddSingleton<IFileWatcher, FileWatcher>();
            serviceCollection.TryAddSingleton<IHandleGoogleEvIntegration, GoogleEvIntegration>();
            serviceCollection.TryAddSingleton<IReportGoogleEvIntegration, ReportGoogleEvIntegration>();
            serviceCollection.TryAddTransient<ICertificateStoreWrapper, CertificateStoreWrapper>();
            serviceCollection.TryAddSingleton<IWinTrustVerifier, WinTrustVerifier>();
            serviceCollection.TryAddSingleton<IX509CertificateChecker, X509CertificateChecker>();
            serviceCollection.TryAddSingleton<ICertificateWrapper, CertificateWrapper>();
            serviceCollection.TryAddSingleton<IDownloadFileHelper, DownloadFileHelper>();
            serviceCollection.TryAddSingleton<IFileSignatureValidator, FileSignatureValidator>();
            serviceCollection.TryAddSingleton<IHashValidator, HashValidator>();
            serviceCollection.TryAddSingleton<IManageSeededResourcesCache, SeededResourcesCacheManager>();
            serviceCollection.TryAddSingleton<IGenericRegistryHelper, GenericRegistryHelper>();
            serviceCollection.TryAddSingleton<IEventAggregator, EventAggregator>();
            serviceCollection.TryAddSingleton<IEventListener, EventListener>();
            serviceCollection.TryAddSingleton<IOfficeAppsProvider, OfficeAppsProvider>();
            serviceCollection.TryAddSingleton<IProvisionJobParser, ProvisionJobParser>();
            // IFeaturePipeClient and IFramer are transient, so each resolution yields a fresh
            // client and framer.
            serviceCollection.TryAddTransient<IFeaturePipeClient, FeaturePipeClient>();
            serviceCollection.TryAddTransient<IFramer, Framer>();
            serviceCollection.TryAddTransient<IFetchEnrollmentStatus, EnrollmentStatusHelper>();
            serviceCollection.TryAddSingleton<IHandleEnrollmentMode, EnrollmentModeHandler>();
            serviceCollection.TryAddSingleton<ISilentEnrollmentHelper, SilentEnrollmentHelper>();
            // Concrete self-registration; resolve AgentSettingsXmlParser directly.
            serviceCollection.TryAddSingleton<AgentSettingsXmlParser>();
            serviceCollection.TryAddTransient<IManageMbn, MbnManager>();
            // The fully qualified name fixes the implementation to the type in the ClientApi.Util
            // namespace, whatever other namespaces are imported.
            serviceCollection.TryAddTransient<IDeviceDetailsUtil, EvviNo.Hub.Win32Agent.ClientApi.Util.DeviceDetailsUtil>();
            serviceCollection.TryAddTransient<IFetchAndSaveHmac, HmacHelper>();
            serviceCollection.TryAddSingleton<IHmacUpdater, HmacUpdater>();
            serviceCollection.TryAddSingleton<IHmacAutoRecoveryHandler, HmacAutoRecoveryHandler>();
            serviceCollection.TryAddTransient<ICommandDecrypter, CommandDecrypter>();
            serviceCollection.TryAddSingleton<IServerVersionUpgradeHandler, ServerVersionUpgradeHandler>();
            serviceCollection.TryAddTransient<IDeviceDetail, DeviceDetail>();
            // Runs before AddCommonUtil, so this singleton registration is the one kept when the
            // methods are called through this path.
            serviceCollection.TryAddSingleton<IDeviceReassignmentUtility, DeviceReassignmentUtility>();
            serviceCollection.TryAddTransient<IOfflineDomainJoinHelper, OfflineDomainJoinHelper>();
            serviceCollection.TryAddTransient<IMsiInProgress, MsiInProgress>();
            serviceCollection.TryAddSingleton<IMsiUtility, MsiUtility>();
            serviceCollection.TryAddSingleton<ISfdUtility, SfdUtility>();
            serviceCollection.TryAddSingleton<IRelayServerManifestSourceHandler, RelayServerManifestSourceHandler>();
            serviceCollection.TryAddSingleton<IContentManifestHelper, ContentManifestHelper>();
            // Both clients are transient, so each consumer resolution constructs a new instance.
            serviceCollection.TryAddTransient<AwHttpClient>();
            serviceCollection.TryAddTransient<HttpClient>();
            serviceCollection.TryAddTransient<IWindowsProvider, WindowsProvider>();
            serviceCollection.TryAddTransient<IDeployCommandExecutor, DeployCommandExecutor>();
            serviceCollection.TryAddSingleton<IFetchUserInfo, FetchUserInfo>();

            // Registers the reboot helpers for every caller of this method; IManageReboots and
            // EvaluateRebootStartup are added only by AddWin32Utilities.
            serviceCollection.TryAddSingleton<IPerformRebootRegistryOperations, RebootRegistryOperations>();
            serviceCollection.TryAddSingleton<IManageRebootNotifications, RebootNotificationManager>();
            serviceCollection.TryAddSingleton<IEvaluateReboot, EvaluateReboot>();
            // AddWin32UtilitiesCore also registers IDeferredEnrollmentHelper and IArgumentHelper
            // with the same types, so those earlier entries apply.
            serviceCollection.TryAddSingleton<IDeferredEnrollmentHelper, DeferredEnrollmentHelper>();
            serviceCollection.TryAddSingleton<IArgumentHelper, ArgumentHelper>();
            // Called last, so any type listed both above and in AddCommonUtil keeps the
            // registration made above.
            AddCommonUtil(serviceCollection);
            return serviceCollection;
        }

        /// <summary>
        /// Outermost entry point: adds the startup classes and the reboot manager, then delegates
        /// to the common set.
        /// </summary>
        public static IServiceCollection AddWin32Utilities(this IServiceCollection serviceCollection)
        {
            // These startup types are registered under their concrete classes and are only
            // available when this method is used.
            serviceCollection.TryAddSingleton<GoogleEvIntegrationStartup, GoogleEvIntegrationStartup>();
            serviceCollection.TryAddSingleton<BiosPasswordFacadeStartup, BiosPasswordFacadeStartup>();
            // IManageReboots is added only here, so hosts that call AddCommonWin32Utilities
            // directly do not receive it.
            serviceCollection.TryAddSingleton<IManageReboots, RebootsManager>();
            serviceCollection.TryAddSingleton<EvaluateRebootStartup, EvaluateRebootStartup>();
            // Registering the types above first means they take precedence over any matching
            // TryAdd further down the chain.
            return serviceCollection.AddCommonWin32Utilities();
        }

        /// <summary>
        /// Lowest layer, with no calls to the other methods: OS wrappers, pipes, registry, process
        /// and proxy helpers that the higher layers build on.
        /// </summary>
        public static IServiceCollection AddWin32UtilitiesCore(this IServiceCollection serviceCollection)
        {
            serviceCollection.TryAddSingleton<IHelperInternal, HelperInternal>();
            serviceCollection.TryAddSingleton<IEnvironmentWrapper, EnvironmentWrapper>();
            serviceCollection.TryAddSingleton<IIpcHelper, IpcHelper>();
            // Factory registration: on each resolution it fetches IStreamStringFactory from the
            // provider and takes its logger from the static Log, not from DI.
            serviceCollection.TryAddTransient<IIpcHelperLite>((i) =>
            {
                // Resolved at call time, so the StreamStringFactory registration two lines below
                // is in place by then despite being listed later.
                var streamStringFactory = i.GetService<IStreamStringFactory>();
                return new IpcHelperLite(Log.CreateLogger<IpcHelperLite>(), streamStringFactory);
            });
            serviceCollection.TryAddTransient<IStreamStringFactory, StreamStringFactory>();
            // A transient pipe server means each resolution yields a new server; the stream and
            // server factories below are shared singletons.
            serviceCollection.TryAddTransient<IPipeServer, PipeServer>();
            serviceCollection.TryAddSingleton<INamedPipeServerStreamFactory, NamedPipeServerStreamFactory>();
            serviceCollection.TryAddSingleton<IPipeServerFactory, PipeServerFactory>();
            serviceCollection.TryAddSingleton<IPipeAccessSecurityProvider, PipeAccessSecurityProvider>();
            serviceCollection.TryAddSingleton<IFileSystemWrapper, FileSystemWrapper>();
            serviceCollection.TryAddSingleton<IXmlReaderWrapper, XmlReaderWrapper>();
            serviceCollection.TryAddSingleton<IStreamReaderWrapper, StreamReaderWrapper>();
            serviceCollection.TryAddTransient<IZipFileManager, ZipFileManager>();
            serviceCollection.TryAddSingleton<IRegistryManager, RegistryManager>();
            serviceCollection.TryAddSingleton<IResourceFullUnassignmentRegistryManager, ResourceFullUnassignmentRegistryManager>();
            // Forwarding registration: IPathHelper resolves to the same singleton Helper instance
            // registered for IHelper below, not to a second Helper.
            serviceCollection.TryAddSingleton<IPathHelper>(sp => sp.GetService<IHelper>());
            serviceCollection.TryAddSingleton<IOverrideConfig, ConfigRegistryOverride>();
            serviceCollection.TryAddSingleton<IFlagHelper, FlagHelper>();
            serviceCollection.TryAddTransient<IProcessWrapper, ProcessWrapper>();
            serviceCollection.TryAddSingleton<ITaskServiceWrapper, TaskServiceWrapper>();
            serviceCollection.TryAddSingleton<IProcessHelperInternal, ProcessHelperInternal>();
            serviceCollection.TryAddSingleton<ISidHelper, SidHelper>();
            serviceCollection.TryAddSingleton<ILsaHelper, LsaHelper>();
            serviceCollection.TryAddSingleton<IProcessHelper, ProcessHelper>();
            serviceCollection.TryAddSingleton<IWin32ProcessesInternal, Win32ProcessesInternal>();
            serviceCollection.TryAddSingleton<IDeviceInformationHelper, DeviceInformationHelper>();
            serviceCollection.TryAddSingleton<IFeatureHelper, FeatureHelper>();
            serviceCollection.TryAddSingleton<IFeatureHelperInternal, FeatureHelperInternal>();
            serviceCollection.TryAddTransient<ISystemProxyWrapper, SystemProxyWrapper>();
            serviceCollection.TryAddTransient<IProxyHelper, ProxyHelper>();
            // Native API imports are wrapped behind a singleton interface so callers can depend on
            // IDllImports instead of static P/Invoke calls.
            serviceCollection.TryAddSingleton<IDllImports, DllImports>();
            serviceCollection.TryAddSingleton<IDomainAccountHelper, DomainAccountHelper>();
            // This single Helper instance also serves IPathHelper and, through
            // AddWin32UtilitiesMinimum, ISystemHelper.
            serviceCollection.TryAddSingleton<IHelper, Helper>();
            serviceCollection.TryAddSingleton<IProtectedDataWrapper, ProtectedDataWrapper>();
            serviceCollection.TryAddSingleton<IStopAgentHelper, StopAgentHelper>();
            serviceCollection.TryAddSingleton<IServiceInstallWrapper, ServiceInstallWrapper>();
            serviceCollection.TryAddSingleton<IDateTimeProvider, DateTimeProvider>();
            serviceCollection.TryAddSingleton<IFileLockUtils, FileLockUtils>();
            serviceCollection.TryAddSingleton<IDmEnrollmentHandler, DmEnrollmentHandler>();
            serviceCollection.TryAddSingleton<INativeDmEnrollmentService, NativeDmEnrollmentService>();
            serviceCollection.TryAddSingleton<IRegistrationWrapper, RegistrationWrapper>();
            // Each IAwProcess resolution creates a new AwProcess, while the factory that produces
            // them is a shared singleton.
            serviceCollection.TryAddTransient<IAwProcess, AwProcess>();
            serviceCollection.TryAddSingleton<IAwProcessFactory, AwProcessFactory>();
            serviceCollection.TryAddSingleton<IRegistryHelper, RegistryHelper>();
            serviceCollection.TryAddSingleton<IMutexWrapper, MutexWrapper>();
            serviceCollection.TryAddSingleton<IDeviceSidExtractor, DeviceSidExtractor>();
            serviceCollection.TryAddSingleton<ICreateProcessAsUserWrapper, CreateProcessAsUserWrapper>();
            serviceCollection.TryAddSingleton<IUserProcessWrapper, UserProcessWrapper>();
            // AwProxy is registered once as IWebProxyAsync; the next line exposes that same
            // instance as the standard IWebProxy.
            serviceCollection.TryAddSingleton<IWebProxyAsync, AwProxy>();
            // GetService returns null if IWebProxyAsync is not registered, but the line above
            // registers it unless an earlier registration exists.
            serviceCollection.TryAddSingleton<IWebProxy>(x => x.GetService<IWebProxyAsync>());
            serviceCollection.TryAddSingleton<IEventManager, EventManager>();
            serviceCollection.TryAddTransient<IUnifiedAppSampleUtility, UnifiedAppSampleUtility>();
            serviceCollection.TryAddTransient<ITargetedSystemUpdateUtility, TargetedSystemUpdateUtility>();
            serviceCollection.TryAddTransient<IRuntimeInfoWrapper, RuntimeInfoWrapper>();
            // Also listed in AddCommonWin32Utilities and AddWin32UtilitiesMinimum; because Core
            // runs first in both chains, these entries are the ones kept.
            serviceCollection.TryAddSingleton<IArgumentHelper, ArgumentHelper>();
            serviceCollection.TryAddSingleton<IDeferredEnrollmentHelper, DeferredEnrollmentHelper>();
            serviceCollection.TryAddSingleton<IEnrollmentStatusManager, EnrollmentStatusManager>();
            return serviceCollection;
        }

        /// <summary>
        /// Core plus token, device-ID, unified-handler and command registrations;
        /// AddCommonWin32Utilities always starts from this set.
        /// </summary>
        public static IServiceCollection AddWin32UtilitiesMinimum(this IServiceCollection serviceCollection)
        {
            // Called first so that Core's choices win over any duplicate registration listed below
            // or later in the chain.
            serviceCollection.AddWin32UtilitiesCore();
            serviceCollection.TryAddSingleton<IRefreshTokenHandler, RefreshTokenHandler>();
            serviceCollection.TryAddSingleton<ITokenHelper, TokenHelper>();
            // Forwards ISystemHelper to the IHelper singleton, so it shares the Helper instance
            // with IPathHelper.
            serviceCollection.TryAddSingleton<ISystemHelper>(sp => sp.GetService<IHelper>());
            serviceCollection.TryAddSingleton<IAWDeviceID, AWDeviceID>();
            serviceCollection.TryAddSingleton<IUnifiedHandler, UnifiedHandler>();
            // Singleton factory: it runs once, on first resolution, and every object it builds or
            // resolves is captured for the life of the provider.
            serviceCollection.TryAddSingleton<IThirdPartyRemoteManagementHelper>(x =>
            {
                // GetService returns null for unregistered services; IProcessCancellationProvider,
                // IAgentSettingsProvider and the Common-layer services used here are not
                // registered by this method, so they are null unless the host adds them.
                var processCancellationProvider = x.GetService<IProcessCancellationProvider>();
                // Builds a dedicated IpcHelperLite over a StreamStringAssistFactory that wraps the
                // resolved IFramer, instead of using the IIpcHelperLite registration, which uses
                // StreamStringFactory.
                var ipcHelperLite = new IpcHelperLite(Log.CreateLogger<IpcHelperLite>(), new StreamStringAssistFactory(x.GetService<IFramer>()));
                var agentSettingBusiness = x.GetService<IAgentSettingBusiness>();
                // A FeaturePipeClient is built over that dedicated IPC helper, not resolved from
                // the IFeaturePipeClient registration.
                var featurePipeClient = new FeaturePipeClient(ipcHelperLite);
                var deviceEventPublisherToConsole = x.GetService<IDeviceEventsPublisherToConsole>();
                var tokenHelper = x.GetService<ITokenHelper>();
                return new ThirdPartyRemoteManagementHelper(processCancellationProvider, agentSettingBusiness, featurePipeClient, deviceEventPublisherToConsole, tokenHelper, Log.CreateLogger<ThirdPartyRemoteManagementHelper>());
            });
            serviceCollection.TryAddSingleton<IDeviceCapabilityHelper, DeviceCapabilityHelper>();
            serviceCollection.TryAddTransient<IMessageHandler, XmlMessageHandler>();
            serviceCollection.TryAddSingleton<IUnifiedHelper, UnifiedHelper>();
            // Casts the IAgentSettingsProvider service; if none is registered the cast of null
            // yields null, and an instance that does not implement IAgentSettingBusiness throws
            // InvalidCastException on first resolution.
            serviceCollection.TryAddSingleton<IAgentSettingBusiness>(sp => (IAgentSettingBusiness)sp.GetService<IAgentSettingsProvider>());
            serviceCollection.TryAddSingleton<IHandleDateTime, DateTimeHandler>();
            // Core already registers this type, so this entry applies only if Core's registration
            // is missing.
            serviceCollection.TryAddSingleton<IEnrollmentStatusManager, EnrollmentStatusManager>();
            serviceCollection.TryAddSingleton<IHubAgentStatus, HubAgentStatus>();
            // Registered here so that hosts calling only the Minimum set also get command
            // execution; AddCommonWin32Utilities repeats them after this.
            serviceCollection.TryAddSingleton<ICommandExecutionHelper, CommandExecutionHelper>();
            serviceCollection.TryAddSingleton<ICommandManager, CommandManager>();
            return serviceCollection;
        }

        /// <summary>
        /// Adds registration-status, serializer, REST-client and scheduled-event services; it can
        /// be called alone or as the last step of AddCommonWin32Utilities.
        /// </summary>
        public static IServiceCollection AddCommonUtil(this IServiceCollection serviceCollection)
        {
            // When reached through AddCommonWin32Utilities, that method's earlier registration of
            // the same type is the one kept.
            serviceCollection.TryAddSingleton<IDeviceReassignmentUtility, DeviceReassignmentUtility>();
            serviceCollection.TryAddTransient<IHandleRegistrationStatus, RegistrationStatusHandler>();
            serviceCollection.TryAddTransient<ISerializer, JsonSerializer>();
            // Nested call: the REST client registrations are added before
            // IScheduledEventPublisher.
            serviceCollection.AddRestClientUtils();
            serviceCollection.TryAddSingleton<IScheduledEventPublisher, ScheduledEventPublisher>();

            return serviceCollection;
        }

        /// <summary>
        /// Wires the REST clients and the HMAC interceptor that RestClientWithHmac is given through
        /// DI.
        /// </summary>
        public static IServiceCollection AddRestClientUtils(this IServiceCollection serviceCollection)
        {
            // Transient: every resolution of IRestInterceptor yields a new HmacInterceptor.
            serviceCollection.TryAddTransient<IRestInterceptor, HmacInterceptor>();
            // Resolves the concrete HmacInterceptor through IRestInterceptor and casts it; if an
            // earlier registration maps IRestInterceptor to another type, this cast throws
            // InvalidCastException.
            serviceCollection.TryAddTransient<HmacInterceptor>((sp) => (HmacInterceptor)sp.GetService<IRestInterceptor>());
            // RestClientWithHmac is registered both as itself and as IUemSecureRestClient; both
            // are transient, so each resolution builds a separate client.
            serviceCollection.TryAddTransient<RestClientWithHmac>();
            serviceCollection.TryAddTransient<IUemSecureRestClient, RestClientWithHmac>();
            // The plain RestClient is registered separately from the HMAC-signing client, so
            // consumers choose between them through the interface they request.
            serviceCollection.TryAddTransient<IRestClient, RestClient>();

            return serviceCollection;
        }
    }
}
