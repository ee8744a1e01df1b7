/*
 * Builds the agent's dependency-injection container for processing device commands, profiles,
 * provision jobs and baseline samples. Three public entry points share private helpers: one
 * registers a common subset, one registers the full set for the command processor, and one adds a
 * local enforcement startup type before registering the full set. Most handlers are registered
 * under string keys through a keyed AddTransient overload, and factory lambdas elsewhere in the
 * file look them up again by the same strings. Most other services use TryAdd, so whichever
 * registration for a service type comes first wins.
 */
using LanvaRen.UEM.Microsoft.DependencyInjection.Extensions;
using VELVEREN.Win32.AgentHandler.Interrogator.Bitlocker;
using VELVEREN.Win32.AgentHandler.Interrogator.Oem;
using VELVEREN.Win32.AppManagerBusiness.Handlers;
using VELVEREN.Win32.AppManagerBusiness.Helpers;
using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.Agent.Entity.Profiles;
using VELVEREN.Win32.NortaRia.ArgumentHandler;
using VELVEREN.Win32.NortaRia.CommandHandlers;
using VELVEREN.Win32.NortaRia.CommandHandlers.Helpers;
using VELVEREN.Win32.NortaRia.CommandHandlers.SilentEnrollment;
using VELVEREN.Win32.NortaRia.Dem.DI;
using EvviNo.Hub.DeviceCommands.DI;
using VELVEREN.Win32.AppManagerBusiness.DI;
using VELVEREN.Win32.NortaRia.Dem.Parser;
using VELVEREN.Win32.NortaRia.LocalEnforcement;
using VELVEREN.Win32.NortaRia.ProvisionHandlers;
using VELVEREN.Win32.NortaRia.Profiles;
using VELVEREN.Win32.NortaRia.Profiles.Handlers;
using VELVEREN.Win32.NortaRia.Profiles.Parsers;
using VELVEREN.Win32.NortaRia.Profiles.WinRT.Handlers;
using VELVEREN.Win32.NortaRia.Profiles.WinRT.Handlers.Admx;
using VELVEREN.Win32.NortaRia.Profiles.WinRT.Handlers.Bios;
using VELVEREN.Win32.NortaRia.Profiles.WinRT.Handlers.DEM;
using VELVEREN.Win32.NortaRia.Profiles.WinRT.Handlers.OemUpdate;
using VELVEREN.Win32.NortaRia.Profiles.WinRT.Parsers;
using VELVEREN.Win32.NortaRia.RepairDeem;
using VELVEREN.Win32.BaselineGPO;
using VELVEREN.Win32.BaselineGPO.CommandExecutor;
using VELVEREN.Win32.BaselineGPO.CommandExecutor.Interface;
using VELVEREN.Win32.BaselineGPO.DI;
using VELVEREN.Win32.BaselineGPO.Helper;
using VELVEREN.Win32.BaselineGPO.Interface;
using VELVEREN.Win32.BaselineGPO.PolicyCompliance;
using VELVEREN.Win32.BaselineGPO.Utilities.Uem;
using VELVEREN.Win32.Utilities;
using VELVEREN.Win32.Utilities.Hmac;
using VELVEREN.Win32.Utilities.MonitorTPMStatus;
using VELVEREN.Win32.NortaRia;
using VELVEREN.Win32.Utilities.Wrapper.Abstract;
using VELVEREN.Win32.Utilities.UserInfo;
using VELVEREN.Windows.SystemAndSecurity.Defender;
using VELVEREN.Windows.SystemAndSecurity.Passcode;
using Core.Business;
using Core.Provider;
using EvviNo.Hub.Device.Management.Providers;
using EvviNo.Hub.DeviceManagementResources.DI;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.Win32Agent.AppXBusiness.DI;
using EvviNo.Hub.Win32Agent.Bitlocker.Business.Managers.RecoveryKey;
using EvviNo.Hub.Win32Agent.Bitlocker.Business.Orchestrator;
using EvviNo.Hub.Win32Agent.Bitlocker.Business.Parsers;
using EvviNo.Hub.Win32Agent.Business.HubHandlers;
using EvviNo.Hub.Win32Agent.ClientCommunication;
using EvviNo.Hub.Win32Agent.ClientCommunication.Events.Hmac;
using EvviNo.Hub.Win32Agent.IntelCloudIntegration.DI;
using EvviNo.WUA.Diagnostic.Business.LogProcessor;
using IProvisionHandler = VELVEREN.Win32.NortaRia.ProvisionHandlers.IProvisionHandler;

namespace EvviNo.Hub.Win32Agent.DI
{
    /// <summary>
    /// Every method returns the collection it was given, so calls can be chained. The private
    /// helpers are composed by the public entry points and are not meant to be called on their own.
    /// </summary>
    public static class CommandProcessorServiceCollectionExtensions
    {
        /// <summary>
        /// Registers the smaller set. It calls AddCommonProfileHandlers directly instead of
        /// AddProfileHandlers, so the encryption profile handler is not registered here. The HMAC,
        /// hub message, request handler, repair, silent enrollment argument, condition and
        /// provision parser registrations of the full path are also left out.
        /// </summary>
        public static IServiceCollection AddCommonCommandProcessorServicesToCollection(this IServiceCollection serviceCollection)
        {
            serviceCollection.AddCommonIntelCloudServicesToCollection();
            serviceCollection.AddCommonProfileHandlers();
            serviceCollection.AddCommandHandlers();
            serviceCollection.AddProvisionHandlers();
            serviceCollection.AddBaseline();
            serviceCollection.AddDeviceLogsServices();
            serviceCollection.AddDeviceCommandRegistrations();
            return serviceCollection;
        }

        /// <summary>
        /// Registers the full set. Each helper is idempotent only where it uses TryAdd, so the
        /// keyed AddTransient calls inside a helper run each time that helper is invoked.
        /// </summary>
        public static IServiceCollection AddCommandProcessorServicesToCollection(this IServiceCollection serviceCollection)
        {
            serviceCollection.AddCommonIntelCloudServicesToCollection();
            // AddProfileHandlers registers the encryption handler and then calls
            // AddCommonProfileHandlers itself, so this path gets the common profile handlers as
            // well.
            serviceCollection.AddProfileHandlers();
            serviceCollection.AddCommandHandlers();
            serviceCollection.AddProvisionHandlers();
            serviceCollection.AddCbLauncherIntegration();
            // These singletons use TryAdd, so a registration made for the same interface before
            // this method runs is kept and these lines are skipped.
            serviceCollection.TryAddSingleton<INortaRiaRequestHandler, RequestHandler>();
            serviceCollection.TryAddSingleton<IHmacAutoRecoveryHandler, HmacAutoRecoveryHandler>();
            serviceCollection.TryAddTransient<IFilePathHandler, FilePathHandler>();
            serviceCollection.TryAddTransient<ISilentEnrollmentArgumentHandler, SilentEnrollmentArgumentHandler>();
            serviceCollection.TryAddTransient<IRepairDeem, RepairDeem>();
            // AddCommonProfileHandlers, reached through AddProfileHandlers above, also calls
            // AddFileExecutionHandlers, so on this path that method runs twice.
            serviceCollection.AddFileExecutionHandlers();
            serviceCollection.AddProvisionParsers();
            serviceCollection.AddConditionHandlers();
            //Invalidate Hmac Handler
            serviceCollection.TryAddSingleton<IHandlePostEnrollmentUi, PostEnrollmentUiHandler>();
            // The factory is a singleton. Handlers for hub messages are registered as transient
            // entries under string keys, as on the next line.
            serviceCollection.TryAddSingleton<IHubMessageHandlerFactory, HubMessageHandlerFactory>();
            // Registered under its own string key, so the lookup must use exactly this text. A
            // different spelling or casing is a different key.
            serviceCollection.AddTransient<IHubMessageHandler, InvalidateHmacHandler>("LORDADEX.Hub.Invalidate.Hmac", true);
            serviceCollection.AddBaseline();
            serviceCollection.AddDeviceLogsServices();
            // Only the full path adds the DEM privilege elevation services. The common path still
            // registers the matching profile handler and parser.
            serviceCollection.AddDemPrivilegeElevation();
            serviceCollection.AddDeviceCommandRegistrations();
            return serviceCollection;
        }

        /// <summary>
        /// Used by the task host. It adds LocalEnforcementHandlerStartup and then everything from
        /// AddCommandProcessorServicesToCollection.
        /// </summary>
        public static IServiceCollection AddCommandProcessorServicesToTaskServiceCollection(this IServiceCollection serviceCollection)
        {
            // TryAddSingleton ignores this call if the type is already registered. Because the
            // full set does not register this type, calling it first or last gives the same
            // container.
            serviceCollection.TryAddSingleton<LocalEnforcementHandlerStartup>();
            serviceCollection.AddCommandProcessorServicesToCollection();
            return serviceCollection;
        }

        /// <summary>
        /// Registers the profile handlers shared by both entry points, each under a
        /// "ProfileConstants." key, together with the factories and helpers they use.
        /// ProfileHandlerFactory is registered beside them and presumably picks a handler by that
        /// key.
        /// </summary>
        private static IServiceCollection AddCommonProfileHandlers(this IServiceCollection serviceCollection)
        {
            // Singletons, so one passcode configuration and one helper instance are shared by
            // every handler resolved from the same root provider.
            serviceCollection.TryAddSingleton<IPasscodeConfiguration, PasscodeConfiguration>();
            serviceCollection.TryAddSingleton<IPasscodeHelper, PasscodeHelper>();

            // The key is the literal string, for example
            // "ProfileConstants.com.lanvaren.winrt.firewall". The parser for the same profile type
            // uses the same suffix after "ProfileParser.", which is how a handler and its parser
            // line up.
            serviceCollection.AddTransient<IProfileHandler, WebClipsProfileHandler>("ProfileConstants.com.lanvaren.winrt.webClip.managed", true);
            serviceCollection.AddTransient<IProfileHandler, CredentialsProfileHandler>("ProfileConstants.com.lanvaren.winrt.certificate", true);
            serviceCollection.AddTransient<IProfileHandler, OutlookProfileHandler>("ProfileConstants.com.lanvaren.windows.exchangewebservices", true);
            serviceCollection.AddTransient<IProfileHandler, PasscodeProfileHandler>("ProfileConstants.com.lanvaren.winrt.passcode", true);
            serviceCollection.AddTransient<IProfileHandler, FirewallProfileHandler>("ProfileConstants.com.lanvaren.winrt.firewall", true);
            serviceCollection.AddTransient<IProfileHandler, CustomSettingsProfileHandler>("ProfileConstants.com.lanvaren.winrt.customsettings", true);
            serviceCollection.AddTransient<IProfileHandler, PowershellCommandProfileHandler>("ProfileConstants.com.lanvaren.winrt.powershellcommand", true);
            serviceCollection.AddTransient<IProfileHandler, DefenderProfileHandler>("ProfileConstants.com.lanvaren.winrt.antivirus", true);
            serviceCollection.AddTransient<IProfileHandler, WinRTAgentSettingsHandler>("ProfileConstants.com.lanvaren.winrt.agent.settings", true);
            serviceCollection.AddTransient<IProfileHandler, SingleAppModeProfileHandler>("ProfileConstants.com.lanvaren.winrt.singleappmode", true);
            serviceCollection.AddTransient<IProfileHandler, WinRtSharedDeviceSettingsProfileHandler>("ProfileConstants.com.lanvaren.shareddevice", true);
            serviceCollection.AddTransient<IProfileHandler, AwServiceLockDownProfileHandler>("ProfileConstants.com.lanvaren.winrt.awservicelockdown", true);
            serviceCollection.AddTransient<IProfileHandler, CustomQueryProfileHandler>("ProfileConstants.com.lanvaren.windowsdesktop.customquery", true);
            // The registry operation command handler's factory lambda resolves this entry by the
            // exact same key, so renaming the key here breaks that lambda.
            serviceCollection.AddTransient<IProfileHandler, RegistryOperationProfileHandler>("ProfileConstants.com.lanvaren.winrt.registryoperation", true);
            serviceCollection.AddTransient<IProfileHandler, P2PBranchCacheProfileHandler>("ProfileConstants.com.lanvaren.windowsdesktop.p2p.branchcache", true);
            serviceCollection.AddTransient<IProfileHandler, BiosProfileHandler>("ProfileConstants.com.lanvaren.winrt.bios", true);
            serviceCollection.AddTransient<IProfileHandler, OemUpdateProfileHandler>("ProfileConstants.com.lanvaren.winrt.oem", true);
            serviceCollection.AddTransient<IProfileHandler, DemProfileHandler>("ProfileConstants.com.lanvaren.windowsdesktop.dem", true);
            serviceCollection.AddTransient<IProfileHandler, IntelChipToCloudProfileHandler>("ProfileConstants.com.lanvaren.winrt.intelcloud", true);
            serviceCollection.AddTransient<IProfileHandler, AdmxProfileHandler>("ProfileConstants.com.lanvaren.winrt.admx", true);
            // The encryption handler is not in this list. It is added only by AddProfileHandlers.
            serviceCollection.AddTransient<IProfileHandler, DemPrivilegeElevationProfileHandler>("ProfileConstants.com.lanvaren.winrt.dem.privilegeelevation", true);

            // TryAddTransient does not replace an executor already registered for these
            // interfaces.
            serviceCollection.TryAddTransient<IAdmxCommandExecutor, AdmxCommandExecutor>();
            serviceCollection.TryAddTransient<IAdmxProfileExecutor, AdmxProfileExecutor>();
            serviceCollection.TryAddTransient<IProfileHandlerFactory, ProfileHandlerFactory>();
            serviceCollection.TryAddTransient<IProfileStatusReporter, ProfileStatusReporter>();
            serviceCollection.TryAddSingleton<IProfileHelper, ProfileHelper>();
            serviceCollection.TryAddTransient<IDemProfileHelper, DemProfileHelper>();

            // The fully qualified name selects this hash validator among several with the same
            // interface name in the imported namespaces.
            serviceCollection.TryAddTransient<VELVEREN.Win32.Utilities.HashValidator.IHashValidator, VELVEREN.Win32.Utilities.HashValidator.HashValidator>();
            // The concrete factory classes are registered as themselves so the lambdas below can
            // resolve them by type.
            serviceCollection.TryAddTransient<DcuCmdInstallerFactory>();
            serviceCollection.TryAddTransient<DcuFileHandlerFactory>();
            // Runs on every resolution. It resolves IDcuHelper twice, asks it for the installed
            // DCU version, and lets the factory build the installer that matches that version.
            // GetService returns null for an unregistered type, so a missing factory or helper
            // ends in a null dereference here, not in a clear resolution error.
            serviceCollection.TryAddTransient<IDcuCmdInstaller>(sp => sp.GetService<DcuCmdInstallerFactory>().CreateObject(sp.GetService<IDcuHelper>().GetVersionOfDcu(), sp.GetService<IDcuHelper>()));
            // Same pattern as the line above, but for the file handler. The version is read again
            // on each resolution, so a version change between resolutions can produce a different
            // implementation.
            serviceCollection.TryAddTransient<IDcuFileHandler>(sp => sp.GetService<DcuFileHandlerFactory>().CreateObject(sp.GetService<IDcuHelper>().GetVersionOfDcu(), sp.GetService<IDcuHelper>()));
            // These two use plain AddTransient instead of TryAdd. They always append, and when an
            // interface has several registrations, a single-service resolution returns the last
            // one.
            serviceCollection.AddTransient<IBiosPassword, BiosPassword>();
            serviceCollection.AddTransient<IUnenrollmentNotificationHelper, UnenrollmentNotificationHelper>();

            // A singleton factory for app manager provision handlers. The provision parser factory
            // is transient, so each consumer gets its own instance.
            serviceCollection.TryAddSingleton<IAppManagerProvisionHandlerFactory, AppManagerProvisionHandlerFactory>();
            serviceCollection.TryAddTransient<IProvisionParserFactory, ProvisionParserFactory>();

            // File execution handlers are registered here so the common path has them. The full
            // path calls AddFileExecutionHandlers again afterwards.
            serviceCollection.AddFileExecutionHandlers();
            return serviceCollection;
        }

        /// <summary>
        /// The encryption handler exists only on the full path. After adding it, this method
        /// delegates to AddCommonProfileHandlers and returns that method's result.
        /// </summary>
        private static IServiceCollection AddProfileHandlers(this IServiceCollection serviceCollection)
        {
            // The handler is registered twice: as the singleton behind IEncryptionProfileHandler,
            // and as a keyed IProfileHandler for dispatch by profile type. The two registrations
            // are separate entries.
            serviceCollection.TryAddSingleton<IEncryptionProfileHandler, EncryptionProfileHandler>();
            serviceCollection.AddTransient<IProfileHandler, EncryptionProfileHandler>("ProfileConstants.com.lanvaren.winrt.encryption", true);
            return serviceCollection.AddCommonProfileHandlers();
        }

        /// <summary>
        /// Registers every device queue command handler under a key built from the enum type name
        /// and member name, plus the factories, parsers and helpers used by command processing.
        /// Both entry points call it.
        /// </summary>
        private static IServiceCollection AddCommandHandlers(this IServiceCollection serviceCollection)
        {
            // ProvisionJobHandler is also registered below as the RunProvisionJob command handler.
            // The two are separate registrations.
            serviceCollection.TryAddTransient<IProvisionJobHandler, ProvisionJobHandler>();
            // With nameof and enum interpolation, the key for DeviceLock becomes the string
            // "DeviceQueueCommandType.DeviceLock". Renaming an enum member therefore changes the
            // key.
            serviceCollection.AddTransient<ICommandHandler, ProvisionPackageHandler>($"{nameof(DeviceQueueCommandType)}.{DeviceQueueCommandType.InstallProvisionPackage}", true);
            serviceCollection.AddTransient<ICommandHandler, DeviceLockHandler>($"{nameof(DeviceQueueCommandType)}.{DeviceQueueCommandType.DeviceLock}", true);
            serviceCollection.AddTransient<ICommandHandler, PushMessageHandler>($"{nameof(DeviceQueueCommandType)}.{DeviceQueueCommandType.SendMessage}", true);
            serviceCollection.AddTransient<ICommandHandler, DeviceSoftResetHandler>($"{nameof(DeviceQueueCommandType)}.{DeviceQueueCommandType.RestartDevice}", true);
            serviceCollection.AddTransient<ICommandHandler, DeviceQueryHandler>($"{nameof(DeviceQueueCommandType)}.{DeviceQueueCommandType.QueryDevice}", true);
            serviceCollection.AddTransient<ICommandHandler, WindowsInformationQueryHandler>($"{nameof(DeviceQueueCommandType)}.{DeviceQueueCommandType.QueryWindowsInformation}", true);
            serviceCollection.AddTransient<ICommandHandler, ProvisionJobHandler>($"{nameof(DeviceQueueCommandType)}.{DeviceQueueCommandType.RunProvisionJob}", true);
            // AppListQueryHandler serves two command types, QueryAppInventory here and
            // QueryInstalledAppsRefresh on the next line, each under its own key.
            serviceCollection.AddTransient<ICommandHandler, AppListQueryHandler>($"{nameof(DeviceQueueCommandType)}.{DeviceQueueCommandType.QueryAppInventory}", true);
            serviceCollection.AddTransient<ICommandHandler, AppListQueryHandler>($"{nameof(DeviceQueueCommandType)}.{DeviceQueueCommandType.QueryInstalledAppsRefresh}", true);
            serviceCollection.AddTransient<ICommandHandler, AppLastDeploymentLogRefreshHandler>($"{nameof(DeviceQueueCommandType)}.{DeviceQueueCommandType.QueryAppInstallLog}", true);
            serviceCollection.AddTransient<ICommandHandler, AgentCheckInCommandHandler>($"{nameof(DeviceQueueCommandType)}.{DeviceQueueCommandType.AgentCheckIn}", true);
            serviceCollection.AddTransient<ICommandHandler, StaticBitLockerRecoveryKeyHandler>($"{nameof(DeviceQueueCommandType)}.{DeviceQueueCommandType.GetBitLockerKeyCommand}", true);
            serviceCollection.AddTransient<ICommandHandler, DiagnosticCommandHandler>($"{nameof(DeviceQueueCommandType)}.{DeviceQueueCommandType.DiagnosticCommand}", true);
            serviceCollection.AddTransient<ICommandHandler, UnInstallProfileHandler>($"{nameof(DeviceQueueCommandType)}.{DeviceQueueCommandType.UnInstallProfile}", true);
            serviceCollection.AddTransient<ICommandHandler, SyncSensorCommandHandler>($"{nameof(DeviceQueueCommandType)}.{DeviceQueueCommandType.SyncSensorCommand}", true);
            serviceCollection.AddTransient<ICommandHandler, CertificateListQueryHandler>($"{nameof(DeviceQueueCommandType)}.{DeviceQueueCommandType.QueryCertificateInfo}", true);
            serviceCollection.AddTransient<ICommandHandler, ProfileListQueryHandler>($"{nameof(DeviceQueueCommandType)}.{DeviceQueueCommandType.QueryProfileInfo}", true);
            serviceCollection.AddTransient<ICommandHandler, QueryTimeWindowsSampleCommandHandler>($"{nameof(DeviceQueueCommandType)}.{DeviceQueueCommandType.PostCollectTimeWindowsSample}", true);
            serviceCollection.AddTransient<ICommandHandler, QueryBaselineSampleCommandHandler>($"{nameof(DeviceQueueCommandType)}.{DeviceQueueCommandType.PostCollectBaselineSample}", true);
            serviceCollection.AddTransient<ICommandHandler, QueryWindowsUpdateSampleCommandHandler>($"{nameof(DeviceQueueCommandType)}.{DeviceQueueCommandType.PostCollectDeviceSecuritySample}", true);
            serviceCollection.AddTransient<ICommandHandler, QueryDeviceSecurityHandler>($"{nameof(DeviceQueueCommandType)}.{DeviceQueueCommandType.QueryDeviceSecurity}", true);
            // BitlockerSuspendResumeHandler is registered under both the enable and disable keys.
            // The handler receives no indication of which key selected it, apart from whatever the
            // command itself carries.
            serviceCollection.AddTransient<ICommandHandler, BitlockerSuspendResumeHandler>($"{nameof(DeviceQueueCommandType)}.{DeviceQueueCommandType.EnableBitlockerWithKeyRecovery}", true);
            serviceCollection.AddTransient<ICommandHandler, BitlockerSuspendResumeHandler>($"{nameof(DeviceQueueCommandType)}.{DeviceQueueCommandType.DisableBitlocker}", true);
            serviceCollection.AddTransient<ICommandHandler, InstallProfileHandler>($"{nameof(DeviceQueueCommandType)}.{DeviceQueueCommandType.InstallProfile}", true);
            serviceCollection.AddTransient<ICommandHandler, ThirdPartyRemoteManagementCommandHandler>($"{nameof(DeviceQueueCommandType)}.{DeviceQueueCommandType.ThirdPartyRemoteManagementAction}", true);
            serviceCollection.AddTransient<ICommandHandler, BreakMdmHandler>($"{nameof(DeviceQueueCommandType)}.{DeviceQueueCommandType.BreakMDM}", true);
            // This factory resolves the concrete BreakMdmHandler type, not the keyed
            // ICommandHandler entry above. It yields an instance only if the concrete type is
            // registered as itself; otherwise GetService returns null.
            serviceCollection.TryAddTransient<IBreakMdmHandler>(x=>x.GetService<BreakMdmHandler>());
            serviceCollection.AddTransient<ICommandHandler, SilentEnrollmentCommandHandler>($"{nameof(DeviceQueueCommandType)}.{DeviceQueueCommandType.SilentEnrollment}", true);
            serviceCollection.TryAddTransient<ISilentEnrollmentParameterValidator, SilentEnrollmentParameterValidator>();
            serviceCollection.AddTransient<ICommandHandler, DeviceReassignmentCommandHandler>($"{nameof(DeviceQueueCommandType)}.{DeviceQueueCommandType.DeviceReassignment}", true);
            serviceCollection.AddTransient<ICommandHandler, ExecuteGenericCommandHandler>($"{nameof(DeviceQueueCommandType)}.{DeviceQueueCommandType.ExecuteGenericCommand}", true);
            serviceCollection.AddTransient<ICommandHandler, BiosPasswordResetCommandHandler>($"{nameof(DeviceQueueCommandType)}.{DeviceQueueCommandType.BiosPasswordReset}", true);
            // The factory passes in the profile handler registered under
            // "ProfileConstants.com.lanvaren.winrt.registryoperation", so this command handler
            // reuses that profile's handler instead of receiving its dependencies through normal
            // constructor resolution. The business services are fetched with GetService, so any
            // that are not registered arrive as null.
            serviceCollection.AddTransient<ICommandHandler, RegistryOperationCommandHandler>($"{nameof(DeviceQueueCommandType)}.{DeviceQueueCommandType.RegistryOperation}", sp => new RegistryOperationCommandHandler(sp.GetService<IProfileHandler>("ProfileConstants.com.lanvaren.winrt.registryoperation"), sp.GetService<IProfilexBusiness>(), sp.GetService<IProfileGroupBusiness>(),
                                                    sp.GetService<IProfileGroupSettingBusiness>(), sp.GetService<IUserMapBusiness>(),sp.GetService<ILogger<RegistryOperationCommandHandler>>()), true);
            serviceCollection.AddTransient<ICommandHandler, SyncWorkflowsCommandHandler>($"{nameof(DeviceQueueCommandType)}.{DeviceQueueCommandType.SyncWorkflows}", true);
            serviceCollection.AddTransient<ICommandHandler, StepUpEnrollmentCommandHandler>($"{nameof(DeviceQueueCommandType)}.{DeviceQueueCommandType.StepUpEnrollment}", true);
            // The command handler factory is transient, so each consumer gets a new factory
            // instance. The keyed handlers it can reach are the ones registered above.
            serviceCollection.TryAddTransient<ICommandHandlerFactory, CommandHandlerFactory>();
            serviceCollection.TryAddTransient<IParserHelper, ParserHelper>();
            serviceCollection.TryAddTransient<IBitLockerOrchestrator, BitLockerOrchestrator>();
            serviceCollection.TryAddTransient<IRecoveryKeyManager, RecoveryKeyManager>();
            // Singletons are shared across every scope for the provider's lifetime, unlike the
            // transient orchestrator and recovery key manager registered before them.
            serviceCollection.TryAddSingleton<IVolumeProvider, VolumeProvider>();
            serviceCollection.TryAddSingleton<LocalEnforcementHandler>();
            // This singleton is a separate registration from the transient keyed InstallProfile
            // command handler, so the two resolve to different instances.
            serviceCollection.TryAddSingleton<IInstallProfileHandler, InstallProfileHandler>();
            // This interface registration is separate from the concrete DcuCmdInstallerFactory
            // registered as transient in AddCommonProfileHandlers, which the installer lambda
            // resolves.
            serviceCollection.TryAddSingleton<IDcuCmdInstallerFactory, DcuCmdInstallerFactory>();
            serviceCollection.TryAddSingleton<IMonitorTPMStatus, MonitorTpmStatus>();
            serviceCollection.TryAddSingleton<ISfdUtility, SfdUtility>();
            serviceCollection.TryAddSingleton<VELVEREN.Win32.Utilities.Dem.IDemUtility, VELVEREN.Win32.Utilities.Dem.DemUtility>();
            // The fully qualified name picks this WindowsProvider over any other type of the same
            // name brought in by the imported namespaces.
            serviceCollection.TryAddTransient<IWindowsProvider, EvviNo.Hub.Device.Management.Providers.WindowsProvider>();
            serviceCollection.TryAddTransient<IWindowsDefenderConfiguration, WindowsDefenderConfiguration>();
            // The parsers below are keyed "ProfileParser." plus the same profile identifier that
            // the handlers use after "ProfileConstants.".
            serviceCollection.TryAddSingleton<IProfileParserFactory, ProfileParserFactory>();

            // Profile Parsers
            serviceCollection.AddTransient<IProfileParser, CredentialsProfileParser>("ProfileParser.com.lanvaren.winrt.certificate", true);
            // For example, "ProfileParser.com.lanvaren.winrt.webClip.managed" pairs with the
            // handler key "ProfileConstants.com.lanvaren.winrt.webClip.managed".
            serviceCollection.AddTransient<IProfileParser, WebClipsProfileParser>("ProfileParser.com.lanvaren.winrt.webClip.managed", true);
            serviceCollection.AddTransient<IProfileParser, OutlookProfileParser>("ProfileParser.com.lanvaren.windows.exchangewebservices", true);
            // This method runs on both entry points, so the encryption parser is registered even
            // on the common path, where no encryption handler is registered.
            serviceCollection.AddTransient<IProfileParser, EncryptionProfileParser>("ProfileParser.com.lanvaren.winrt.encryption", true);
            serviceCollection.AddTransient<IProfileParser, PasscodeProfileParser>("ProfileParser.com.lanvaren.winrt.passcode", true);
            serviceCollection.AddTransient<IProfileParser, FirewallProfileParser>("ProfileParser.com.lanvaren.winrt.firewall", true);
            serviceCollection.AddTransient<IProfileParser, CustomSettingsProfileParser>("ProfileParser.com.lanvaren.winrt.customsettings", true);
            serviceCollection.AddTransient<IProfileParser, PowershellCommandProfileParser>("ProfileParser.com.lanvaren.winrt.powershellcommand", true);
            serviceCollection.AddTransient<IProfileParser, DefenderProfileParser>("ProfileParser.com.lanvaren.winrt.antivirus", true);
            serviceCollection.AddTransient<IProfileParser, SingleAppModeProfileParser>("ProfileParser.com.lanvaren.winrt.singleappmode", true);
            serviceCollection.AddTransient<IProfileParser, BiosProfileParser>("ProfileParser.com.lanvaren.winrt.bios", true);
            serviceCollection.AddTransient<IProfileParser, DemProfileParser>("ProfileParser.com.lanvaren.windowsdesktop.dem", true);
            serviceCollection.AddTransient<IProfileParser, AwServiceLockDownProfileParser>("ProfileParser.com.lanvaren.winrt.awservicelockdown", true);
            serviceCollection.AddTransient<IProfileParser, OemUpdateProfileParser>("ProfileParser.com.lanvaren.winrt.oem", true);
            serviceCollection.AddTransient<IProfileParser, CustomQueryProfileParser>("ProfileParser.com.lanvaren.windowsdesktop.customquery", true);
            // RegistryOperationProfileParser is registered under two identifiers, winrt here and
            // agent on the next line, so both profile types parse the same way.
            serviceCollection.AddTransient<IProfileParser, RegistryOperationProfileParser>("ProfileParser.com.lanvaren.winrt.registryoperation", true);
            serviceCollection.AddTransient<IProfileParser, RegistryOperationProfileParser>("ProfileParser.com.lanvaren.agent.registryoperation", true);
            serviceCollection.AddTransient<IProfileParser, P2PBranchCacheProfileParser>("ProfileParser.com.lanvaren.windowsdesktop.p2p.branchcache", true);
            serviceCollection.AddTransient<IProfileParser, IntelChipToCloudProfileParser>("ProfileParser.com.lanvaren.winrt.intelcloud", true);
            serviceCollection.AddTransient<IProfileParser, AdmxProfileParser>("ProfileParser.com.lanvaren.winrt.admx", true);

            // Log Processors
            serviceCollection.TryAddSingleton<ILogProcessorFactory, LogProcessorFactory>();
            // The keys come from nameof, so they are exactly "MultiPartLogProcessor" and
            // "LegacyLogProcessor". Renaming either class changes its key.
            serviceCollection.AddTransient<ILogProcessor, MultiPartLogProcessor>(nameof(MultiPartLogProcessor), true);
            serviceCollection.AddTransient<ILogProcessor, LegacyLogProcessor>(nameof(LegacyLogProcessor), true);

            // Dem Privilege Elevation Parser
            serviceCollection.AddTransient<IProfileParser, DemPrivilegeElevationProfileParser>("ProfileParser.com.lanvaren.winrt.dem.privilegeelevation", true);
            return serviceCollection;
        }

        /// <summary>
        /// Registers the baseline GPO services, the three compliance trackers and the sample client
        /// that combines them. Both entry points call it.
        /// </summary>
        private static IServiceCollection AddBaseline(this IServiceCollection serviceCollection)
        {
            serviceCollection.TryAddTransient<IBaselineHelper, BaselineHelper>();
            serviceCollection.TryAddTransient<ICompression, Compression>();
            serviceCollection.TryAddTransient<IBaselineClient, BaselineClient>();
            serviceCollection.AddBaselineGPOCollectionExtensions();
            // The trackers are registered before the sample client, but order is irrelevant to the
            // lambda below because it runs only when ISampleClient is first resolved.
            serviceCollection.AddComplianceTrackers();

            // A factory lambda builds the client on each resolution. Most dependencies come from
            // GetRequiredService, which throws if one is missing. The three trackers come from
            // keyed lookups whose strings must match the keys in AddComplianceTrackers.
            serviceCollection.TryAddTransient<ISampleClient>((provider =>
                       new SampleClient(
                       provider.GetRequiredService<VELVEREN.Win32.Utilities.GenericHelper.IHelper>(),
                       provider.GetRequiredService<IFileSystemWrapper>(),
                       provider.GetRequiredService<VELVEREN.Win32.Utilities.DownloadFileHelper.IDownloadFileHelper>(),
                       provider.GetRequiredService<IBaselineHelper>(),
                       provider.GetService<IComplianceTracker>("AdmxComplianceTracker"),
                       provider.GetService<IComplianceTracker>("SecurityPolicyComplianceTracker"),
                       provider.GetService<IComplianceTracker>("AuditPolicyComplianceTracker"),
                       provider.GetRequiredService<IBaselineStatusProvider>(),
                       provider.GetRequiredService<IUserProvider>(),
                       provider.GetRequiredService<IAccessTokenProvider>(),
                       provider.GetRequiredService<ILogger<SampleClient>>())));
            return serviceCollection;
        }

        /// <summary>
        /// Provision handlers are keyed as "ProvisionProductEnum." plus the member name. For
        /// example, AppManager becomes "ProvisionProductEnum.AppManager".
        /// </summary>
        private static IServiceCollection AddProvisionHandlers(this IServiceCollection serviceCollection)
        {
            // The key is "ProvisionProductEnum.InstallJobFile", and the class registered under it
            // is UnInstallJobProfileHandler.
            serviceCollection.AddTransient<IProvisionHandler, UnInstallJobProfileHandler>($"{nameof(ProvisionProductEnum)}.{ProvisionProductEnum.InstallJobFile}", true);
            serviceCollection.AddTransient<IProvisionHandler, InstallFilesActionsHandler>($"{nameof(ProvisionProductEnum)}.{ProvisionProductEnum.InstallFileDirectory}", true);
            serviceCollection.AddTransient<IProvisionHandler, UnInstallFilesActionsHandler>($"{nameof(ProvisionProductEnum)}.{ProvisionProductEnum.UninstallFileDirectory}", true);
            // InstallJobProfileHandler serves both the AppManager and InstallProfile products,
            // under two separate keys.
            serviceCollection.AddTransient<IProvisionHandler, InstallJobProfileHandler>($"{nameof(ProvisionProductEnum)}.{ProvisionProductEnum.AppManager}", true);
            serviceCollection.AddTransient<IProvisionHandler, InstallJobProfileHandler>($"{nameof(ProvisionProductEnum)}.{ProvisionProductEnum.InstallProfile}", true);
            // TryAddTransient leaves any earlier registration of these factories in place.
            serviceCollection.TryAddTransient<IProvisionHandlerFactory, ProvisionHandlerFactory>();
            serviceCollection.TryAddTransient<IConditionHandlerFactory, ConditionHandlerFactory>();
            return serviceCollection;
        }

        /// <summary>
        /// Each tracker is keyed by a literal string that the ISampleClient lambda in AddBaseline
        /// repeats. Changing a key here without changing it there leaves that constructor argument
        /// unresolved.
        /// </summary>
        private static IServiceCollection AddComplianceTrackers(this IServiceCollection serviceCollection)
        {
            serviceCollection.AddTransient<IComplianceTracker, AdmxComplianceTracker>("AdmxComplianceTracker", true);
            serviceCollection.AddTransient<IComplianceTracker, SecurityPolicyComplianceTracker>("SecurityPolicyComplianceTracker", true);
            serviceCollection.AddTransient<IComplianceTracker, AuditPolicyComplianceTracker>("AuditPolicyComplianceTracker", true);
            return serviceCollection;
        }
    }
}
