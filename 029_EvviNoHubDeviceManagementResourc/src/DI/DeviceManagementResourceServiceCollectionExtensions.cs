/*
 * Registers the device-management resource services (apps, scripts, profiles, sensors, system
 * updates, lookup values, logs and samples) in the agent's dependency-injection container. One
 * extension method runs in sequence and returns the same collection, so it can be chained with
 * other registrations. Most services use TryAdd, so a registration already made for the same
 * interface is kept and this one is skipped. Several ISample and IChoiceValueProvider
 * implementations are registered under string names, so many implementations of one interface can
 * sit side by side. The device-management provider is chosen at resolve time from a feature flag.
 */
using System.Diagnostics.CodeAnalysis;
using LanvaRen.UEM.Microsoft.DependencyInjection.Extensions;
using LanvaRen.UEM.SyncML.Generator.Implementations;
using LanvaRen.UEM.SyncML.Generator.Interfaces;
using LanvaRen.UEM.WorkflowEngine.Interfaces;
using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.AgentHandler.Interrogator.Sender;
using VELVEREN.Win32.AgentHandler.Interrogator.WindowsSecurityInformation;
using VELVEREN.Win32.NortaRia.CommandHandlers;
using VELVEREN.Win32.NortaRia.Profiles.Handlers;
using VELVEREN.Win32.Utilities;
using VELVEREN.Win32.Utilities.FeatureHelper;
using VELVEREN.Win32.Utilities.MDMRegistration;
using VELVEREN.Win32.Utilities.RegistryProvider;
using VELVEREN.Win32.Utilities.RegistryManager;
using VELVEREN.Win32.Utilities.Samples;
using VELVEREN.Win32.Utilities.WMI;
using LanvaRen.UEM.DesiredStateManagement.Entity.Scheduler;
using LanvaRen.UEM.DesiredStateManagement.Scheduler;
using Core.Provider;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Provider.LiteDB;
using EvviNo.Hub.DeviceManagementResources.Apps;
using EvviNo.Hub.DeviceManagementResources.Apps.UnifiedAppSample;
using EvviNo.Hub.DeviceManagementResources.DeviceDetails;
using EvviNo.Hub.DeviceManagementResources.DeviceLogs;
using EvviNo.Hub.DeviceManagementResources.Events;
using EvviNo.Hub.DeviceManagementResources.Files;
using EvviNo.Hub.DeviceManagementResources.LookUpValue;
using EvviNo.Hub.DeviceManagementResources.BiosPassword;
using EvviNo.Hub.DeviceManagementResources.Profiles;
using EvviNo.Hub.DeviceManagementResources.Profiles.Sample;
using EvviNo.Hub.DeviceManagementResources.Registry;
using EvviNo.Hub.DeviceManagementResources.ResourceStatus;
using EvviNo.Hub.DeviceManagementResources.Scripts.ScriptData;
using EvviNo.Hub.DeviceManagementResources.Scripts.ScriptExecutor;
using EvviNo.Hub.DeviceManagementResources.Scripts.ScriptLog;
using EvviNo.Hub.DeviceManagementResources.Scripts.ScriptSample;
using EvviNo.Hub.DeviceManagementResources.Scripts.ScriptVariables;
using EvviNo.Hub.DeviceManagementResources.Sensor;
using EvviNo.Hub.DeviceManagementResources.TargetedSystemUpdates;
using EvviNo.Hub.Win32Agent.Business.ApplicationDetailsHelper;
using EvviNo.Hub.Win32Agent.Business.HubHandlers.TargetedSystemUpdates;
using EvviNo.Hub.Device.Management.Providers;
using EvviNo.Hub.Device.Management.WinMock.Providers;
using EvviNo.Hub.Logging;
using EvviNo.Hub.Win32Agent.Workflow.ApplicationProvider;
using IDmEnrollmentHandler = VELVEREN.Win32.Utilities.MDMRegistration.IDmEnrollmentHandler;
using LookUpValueProvider = Provider.LiteDB.LookUpValueProvider;
using ProfileHandler = EvviNo.Hub.DeviceManagementResources.Profiles.ProfileHandler;

namespace EvviNo.Hub.DeviceManagementResources.DI
{
	[ExcludeFromCodeCoverage]
	public static class DeviceManagementResourceServiceCollectionExtensions
	{
		/// <summary>
		/// Mixes singletons, which are shared for the whole container's lifetime, with transients,
		/// which are created on every resolve. Anything registered as a singleton here must hold no
		/// per-call state, because every consumer gets the same instance.
		/// </summary>
		public static IServiceCollection AddDeviceManagementResources(this IServiceCollection serviceCollection)
		{
			// TryAddTransient adds nothing if IApplicationPayloadProvider is already registered. A
			// host that registers its own implementation before calling this method keeps that
			// implementation.
			serviceCollection.TryAddTransient<IApplicationPayloadProvider, ApplicationPayloadProvider>();
			serviceCollection.TryAddSingleton<ITransactionProvider, Apps.TransactionProvider>();
			serviceCollection.TryAddTransient<IQueueApplication, QueueApplication>();
			serviceCollection.TryAddTransient<IManagedApplicationProvider, ManagedApplicationProvider>();
			serviceCollection.TryAddTransient<IApplicationInstaller, ApplicationInstaller>();
			serviceCollection.TryAddTransient<IApplicationUninstaller, ApplicationUninstaller>();
			// Singleton, so every application installer and uninstaller resolved from this
			// container shares this one helper instance.
			serviceCollection.TryAddSingleton<IDeploymentWriteAheadHelper, DeploymentWriteAheadHelper>();
			serviceCollection.TryAddTransient<IScriptExecutor, ScriptExecutor>();
			serviceCollection.TryAddTransient<IScriptPayloadQuery, ScriptPayloadQuery>();
			serviceCollection.TryAddSingleton<IDeviceDetailsProvider, DeviceDetailsProvider>();
			serviceCollection.TryAddSingleton<IApplicationDataProvider, ApplicationDataProvider>();
			serviceCollection.TryAddSingleton<IProfileHandler, ProfileHandler>();
			serviceCollection.TryAddTransient<IScriptVariableHandler, ScriptVariableHandler>();
			serviceCollection.TryAddTransient<ITargetedSystemUpdateJobDeployer, TargetedSystemUpdateJobDeployer>();
			serviceCollection.TryAddTransient<ITargetedSystemUpdatePayloadProvider, TargetedSystemUpdatePayloadProvider>();
			serviceCollection.TryAddTransient<ITargetedSystemUpdateInstaller, TargetedSystemUpdateInstaller>();
			serviceCollection.TryAddTransient<IHubPayloadGenerator, SfdHubPayloadGenerator>();

			serviceCollection.TryAddSingleton<ILookUpValueProvider, LookUpValueProvider>();
			serviceCollection.TryAddSingleton<ILookUpQueryProvider, LookUpValueQueryProvider>();
			serviceCollection.TryAddSingleton<ILookUpValueHandler, LookUpValueHandler>();
			// Uses AddTransient with a name instead of TryAdd, so the lookup-value sample is added
			// next to the other ISample registrations below. The name is the SampleType enum
			// value's text, "LookUpValueFetch".
			serviceCollection.AddTransient<ISample, LookUpValueFetchSample>(SampleType.LookUpValueFetch.ToString());
			serviceCollection.TryAddSingleton<IRegistryProvider, RegistryProvider>();
			serviceCollection.TryAddSingleton<IDmEnrollmentHandler, DmEnrollmentHandler>();
			serviceCollection.TryAddSingleton<IApplicationHelper, ApplicationHelper>();
			serviceCollection.TryAddSingleton<IRegistrationWrapper, RegistrationWrapper>();
			serviceCollection.TryAddSingleton<ICommandHandlerFactory, CommandHandlerFactory>();
			serviceCollection.TryAddSingleton<IResetBiosPasswordHandler, ResetBiosPasswordHandler>();
			serviceCollection.TryAddSingleton<IProvideSensorDefinition, SensorDefinitionProvider>();
			serviceCollection.TryAddSingleton<ICustomQueryProvider, CustomQueryProvider>();
			serviceCollection.TryAddSingleton<IHandleRunSensorData, RunSensorDataHandler>();
			serviceCollection.TryAddSingleton<IProfileHandlerFactory, ProfileHandlerFactory>();
			serviceCollection.TryAddSingleton<IEventsHandler, EventsHandler>();
			// The serializer interface and class are named in full so that the agent's own
			// JsonSerializer type is the one registered.
			serviceCollection.TryAddSingleton<EvviNo.Hub.Win32Agent.Common.Serializer.ISerializer, EvviNo.Hub.Win32Agent.Common.Serializer.JsonSerializer>();
			serviceCollection.TryAddTransient<ISuspendResumeNotificationWrapper, SuspendResumeNotificationWrapper>();
			serviceCollection.TryAddSingleton<ITimerTask, TimerTask>();
			serviceCollection.TryAddTransient<ITargetedSystemUpdateProvider, TargetedSystemUpdateProvider>();
			serviceCollection.TryAddTransient<ITargetedSystemUpdateTrackingStopper, TargetedSystemUpdateTrackingStopper>();
			serviceCollection.TryAddSingleton<IWmiHelper, WmiHelper>();
			// The factory runs when IDeviceManagementProvider is first resolved, and the singleton
			// keeps its result after that. The feature flag is therefore read once, and changing
			// it later does not switch providers until the container is rebuilt.
			serviceCollection.TryAddSingleton<IDeviceManagementProvider>(sp =>
				{
					// The default is false, so the real DeviceManagementProvider is built unless
					// "Feature.MockDeviceManagement" is set to true.
					if (!sp.GetService<IFeatureHelperInternal>().GetFeatureKeyValue("Feature.MockDeviceManagement", false))
					{
						return new EvviNo.Hub.Device.Management.Providers.DeviceManagementProvider();
					}
					
					// The mock is built by hand from the registered IRegistryManager and its own
					// logger, so it is not picked up by constructor injection.
					return new DeviceManagementProviderMock(sp.GetService<IRegistryManager>(), Log.CreateLogger<DeviceManagementProviderMock>());
				});
			serviceCollection.TryAddTransient<IWindowsProvider, WindowsProvider>();
			serviceCollection.TryAddTransient<IHandleScriptData, ScriptDataHandler>();
			// ScriptSampleSender is registered twice: as ISendScriptSample here and as a named
			// ISample on the next line. Both are transient, so each resolve yields a separate
			// instance.
			serviceCollection.TryAddTransient<ISendScriptSample, ScriptSampleSender>();
			serviceCollection.AddTransient<ISample, ScriptSampleSender>(SampleType.ScriptSample.ToString());
			serviceCollection.AddTransient<ISample, FullProfileListSample>(SampleType.FullProfileListSample.ToString());
			serviceCollection.AddTransient<ISample, SelectiveProfileListSample>(SampleType.SelectiveProfileListSample.ToString());
			serviceCollection.TryAddTransient<IHandleScriptLog, ScriptLogHandler>();
			// Device-log services come from their own extension method and are added at this point
			// in the sequence.
			serviceCollection.AddDeviceLogsServices();
			serviceCollection.TryAddSingleton<ISampleSenderBusiness, SampleSenderBusiness>();
			serviceCollection.TryAddSingleton<IBiosAttestationProcessor, BiosAttestationProcessor>();
			serviceCollection.TryAddTransient<ISampleSender, SampleSender>();
			serviceCollection.TryAddTransient<ISampleSenderV2, SampleSenderV2>();
			// The two choice-value providers are told apart only by these names. A caller must use
			// exactly "Windows10.FileProvider" or "Windows10.RegistryProvider" to get the matching
			// one.
			serviceCollection.AddTransient<IChoiceValueProvider, FileProvider>("Windows10.FileProvider");
			serviceCollection.AddTransient<IChoiceValueProvider, RegistryValueProvider>("Windows10.RegistryProvider");
			serviceCollection.TryAddTransient<ITaskScheduleHandler<AppTaskSchedulerMessage>, AppTaskScheduleHandler>();
			serviceCollection.TryAddSingleton<IQueueApplicationRegistryOperation, QueueApplicationRegistryOperation>();
			serviceCollection.TryAddSingleton<IScriptSampleBatcher, ScriptSampleBatcher>();
			serviceCollection.TryAddTransient<IUnifiedApplistCollector, UnifiedAppListCollector>();
			serviceCollection.TryAddTransient<IUnifiedAppSampleBuilder, UnifiedAppSampleBuilder>();
			// The unified app sample relies on the collector and builder registered just above,
			// both transient, so each orchestrator gets fresh instances.
			serviceCollection.AddTransient<ISample, UnifiedAppSampleOrchestrator>(SampleType.UnifiedAppSample.ToString());

			// Returning the collection lets callers chain further registrations.
			serviceCollection.TryAddTransient<IProfileStatusMigration, ProfileStatusMigration>();
			return serviceCollection;
		}
	}
}
