/*
 * Registers the client-side desired-state services, resource adapters, message queues and
 * AutoMapper setup in a Microsoft dependency-injection service collection.
 * AddDsmServiceCollectionExtensions is the entry point: it adds the feedback handlers through
 * AddDsmFeedbackHandlersExtensions partway through and ends by calling
 * AddCommonDsmServiceCollectionExtensions, whose result it returns. Adapters and executors are
 * registered under string keys built from a resource type and, for executors, an action suffix.
 * Each message type gets queue operations, persistence and a singleton publisher, and four of them
 * also get a singleton subscriber on the same queue name. TryAdd registrations are skipped when
 * the service type is already present, while plain Add registrations are always appended, so the
 * mix decides whose implementation a host ends up with.
 */
using System;
using System.Net.Http;
using LanvaRen.UEM.DesiredStateManagement.Entity.ActionMetadata;
using LanvaRen.UEM.DesiredStateManagement.Messaging;
using LanvaRen.UEM.DesiredStateManagement.Messaging.Contracts;
using LanvaRen.UEM.DesiredStateManagement.Messaging.Contracts.Action;
using LanvaRen.UEM.DesiredStateManagement.Messaging.Contracts.Onboarding;
using LanvaRen.UEM.DesiredStateManagement.Messaging.Contracts.Overrides;
using LanvaRen.UEM.DesiredStateManagement.Messaging.Contracts.Sync;
using LanvaRen.UEM.DesiredStateManagement.Provider.ResourceValidation;
using LanvaRen.UEM.DesiredStateManagement.Repository;
using LanvaRen.UEM.DesiredStateManagement.Scheduler;
using LanvaRen.UEM.DesiredStateManagement.Services;
using LanvaRen.UEM.DesiredStateManagement.Services.Actions;
using LanvaRen.UEM.DesiredStateManagement.Services.ConflictResolution;
using LanvaRen.UEM.DesiredStateManagement.Services.DesiredState;
using LanvaRen.UEM.DesiredStateManagement.Services.DesiredState.DriftActionProcessors;
using LanvaRen.UEM.DesiredStateManagement.Services.DesiredState.DriftActionProcessors.ProcessorExecutionPolicies;
using LanvaRen.UEM.DesiredStateManagement.Services.Entitlements;
using LanvaRen.UEM.DesiredStateManagement.Services.EventLog;
using LanvaRen.UEM.DesiredStateManagement.Services.Overrides;
using LanvaRen.UEM.DesiredStateManagement.Services.OverrideSync;
using LanvaRen.UEM.DesiredStateManagement.Services.UserGroup;
using LanvaRen.UEM.Messaging;
using LanvaRen.UEM.Messaging.DbPersistentQueue;
using LanvaRen.UEM.Messaging.PersistentQueueLiteDB;
using LanvaRen.UEM.Microsoft.DependencyInjection.Extensions;
using VELVEREN.Win32.NortaRia.CommandHandlers;
using VELVEREN.Win32.Utilities.Entitlement;
using VELVEREN.Win32.Utilities.GenericHelper;
using VELVEREN.Win32.Utilities.SeededResourcesCacheManager;
using AutoMapper;
using Core.Provider;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.DeviceManagementResources.Apps.DmApplications;
using EvviNo.Hub.DeviceManagementResources.OsUpdate;
using EvviNo.Hub.DeviceManagementResources.ResourceStatus;
using EvviNo.Hub.DeviceManagementResources.Updates;
using EvviNo.Hub.Logging;
using EvviNo.Hub.Win32Agent.Business.HubHandlers;
using EvviNo.Hub.Win32Agent.Business.Utilities;
using EvviNo.Hub.Win32Agent.DSM.ActionAdapters.ApplicationAdapters;
using EvviNo.Hub.Win32Agent.DSM.ActionAdapters.Factory;
using EvviNo.Hub.Win32Agent.DSM.ActionAdapters.OsUpdateAdapter;
using EvviNo.Hub.Win32Agent.DSM.ActionAdapters.ProfileAdapters;
using EvviNo.Hub.Win32Agent.DSM.ActionAdapters.ScriptAdapters;
using EvviNo.Hub.Win32Agent.DSM.ActionAdapters.SensorAdapters;
using EvviNo.Hub.Win32Agent.DSM.ActionAdapters.TargetedSystemUpdateAdapters;
using EvviNo.Hub.Win32Agent.DSM.ActionAdapters.TimeWindowAdapters;
using EvviNo.Hub.Win32Agent.DSM.ActionAdapters.WorkflowAdapters;
using EvviNo.Hub.Win32Agent.DSM.ActionStore;
using EvviNo.Hub.Win32Agent.DSM.Deem;
using EvviNo.Hub.Win32Agent.DSM.DriftActionProcessorsExecutionPolicies;
using EvviNo.Hub.Win32Agent.DSM.EventPublisher;
using EvviNo.Hub.Win32Agent.DSM.Handlers;
using EvviNo.Hub.Win32Agent.DSM.Handlers.DeviceReassignment;
using EvviNo.Hub.Win32Agent.DSM.Interop;
using EvviNo.Hub.Win32Agent.DSM.Mapping;
using EvviNo.Hub.Win32Agent.DSM.Migration;
using EvviNo.Hub.Win32Agent.DSM.Migration.Workflow;
using EvviNo.Hub.Win32Agent.DSM.Override;
using EvviNo.Hub.Win32Agent.DSM.Providers;
using EvviNo.Hub.Win32Agent.DSM.ResourceValidation;
using EvviNo.Hub.Win32Agent.DSM.Scheduler;
using EvviNo.Hub.Win32Agent.DSM.Scheduler.ConflictResolution;
using EvviNo.Hub.Win32Agent.DSM.StatusFlusher;
using EvviNo.Hub.Win32Agent.Workflow.DesiredStateConfigurator;
using EvviNo.Hub.Win32Agent.Workflow.StepExecutors;
using ResourceType = LanvaRen.UEM.DesiredStateManagement.Entity.ResourceType;
using ContractsResourceType = LanvaRen.UEM.DesiredStateManagement.Messaging.Contracts.Enums.ResourceType;
using IManageEntitlementCache = VELVEREN.Win32.Utilities.Entitlement.IManageEntitlementCache;
using ITaskScheduler = LanvaRen.UEM.DesiredStateManagement.Scheduler.ITaskScheduler;

namespace EvviNo.Hub.Win32Agent.DSM.DI;

/// <summary>
/// Every method returns the same collection it was given, so the calls can be chained.
/// </summary>
public static class DsmServiceCollectionExtensions
{
	/// <summary>
	///     Adds common dsm services DI that are shared between servers and clients.
	/// </summary>
	public static IServiceCollection AddCommonDsmServiceCollectionExtensions(this IServiceCollection serviceCollection)
	{
		// TryAdd leaves a host's earlier IActionRepository registration in place. Because the
		// client method calls this last, none of its registrations are affected.
		serviceCollection.TryAddTransient<IActionRepository, Provider.LiteDB.ActionProvider>();

		return serviceCollection;
	}

	/// <summary>
	///     Add dsm services DI that are only used on clients.
	/// </summary>
	/// <param name="serviceCollection">Service Collection for DI container.</param>
	/// <returns>Service collection with appended DI</returns>
	public static IServiceCollection AddDsmServiceCollectionExtensions(
		this IServiceCollection serviceCollection
	)
	{
		// Logs at warning level on every call, which makes each call visible in the log even when
		// information-level output is filtered out.
		Log.Logger.LogWarning("AddDsmServiceCollectionExtensions called");
		serviceCollection.RegisterDefaults();

		// Register Action Adapters
		serviceCollection.AddTransient<IResourceAdapter, ApplicationAdapter>(
			$"{ResourceType.APPS}");
		// Executor keys are the resource type followed by an action suffix, for example APPS with
		// ":INSTALL". The adapter for the same type is keyed by the bare type value, so each
		// resource type has one adapter key and one executor key per supported action.
		serviceCollection.AddTransient<IResourceActionExecutor, InstallApplicationExecutor>(
			$"{ResourceType.APPS}:INSTALL");
		// The removal action uses the suffix ":REMOVE". The feedback lookup in
		// AddDsmFeedbackHandlersExtensions matches the lowercase "remove".
		serviceCollection.AddTransient<IResourceActionExecutor, UninstallApplicationExecutor>(
			$"{ResourceType.APPS}:REMOVE");


		// Workflows support four actions. INSTALL and RE_INSTALL both map to
		// WorkflowInstallAdapter, so a reinstall runs the same executor class as a first install.
		serviceCollection.AddTransient<IResourceAdapter, WorkflowAdapter>(
			$"{ResourceType.WORKFLOWS}");
		serviceCollection.AddTransient<IResourceActionExecutor, WorkflowInstallAdapter>(
			$"{ResourceType.WORKFLOWS}:INSTALL");
		serviceCollection.AddTransient<IResourceActionExecutor, WorkflowInstallAdapter>(
			$"{ResourceType.WORKFLOWS}:RE_INSTALL");
		serviceCollection.AddTransient<IResourceActionExecutor, WorkflowRemoveAdapter>(
			$"{ResourceType.WORKFLOWS}:REMOVE");
		serviceCollection.AddTransient<IResourceActionExecutor, WorkflowUpgradeAdapter>(
			$"{ResourceType.WORKFLOWS}:UPGRADE");

		// Profiles get the same install/remove pair as applications. Profile sub-types are handled
		// by the DEEM-related registrations that follow.
		serviceCollection.AddTransient<IResourceAdapter, ProfileAdapter>(
			$"{ResourceType.PROFILES}");
		serviceCollection.AddTransient<IResourceActionExecutor, InstallProfileExecutor>(
			$"{ResourceType.PROFILES}:INSTALL");
		serviceCollection.AddTransient<IResourceActionExecutor, UninstallProfileExecutor>(
			$"{ResourceType.PROFILES}:REMOVE");

		serviceCollection.AddTransient<ITlmHealthInterop, TlmHealthInterop>();
		// The DEEM policy store, health monitor coordinator and startup class are singletons, so
		// one instance of each is shared for the container's lifetime.
		serviceCollection.TryAddSingleton<IDeemPolicyStore, DeemPolicyStore>();
		serviceCollection.TryAddSingleton<IDeemHealthMonitorCoordinator, DeemHealthMonitorCoordinator>();
		serviceCollection.TryAddSingleton<DeemHealthMonitorStartup>();
		// Keyed by the literal "DEEM", which is the only profile sub-type handler key this file
		// registers.
		serviceCollection.AddTransient<IProfileSubTypeHandler, DeemDynamicConfigHandler>("DEEM");
		serviceCollection.TryAddTransient<IProfileSubTypeHandlerFactory, ProfileSubTypeHandlerFactory>();
		serviceCollection.AddTransient<IDeemConfigApiProvider, DeemConfigApiProvider>();
		serviceCollection.AddTransient<IInstallProfileSubTypeHandler, InstallProfileSubTypeHandler>();

		// Scripts and sensors register only an INSTALL executor, so no remove executor exists for
		// either type under this file's keys.
		serviceCollection.AddTransient<IResourceAdapter, ScriptAdapter>(
			$"{ResourceType.SCRIPTS}");
		serviceCollection.AddTransient<IResourceActionExecutor, ScriptActionExecutor>(
			$"{ResourceType.SCRIPTS}:INSTALL");

		serviceCollection.AddTransient<IResourceAdapter, SensorAdapter>(
			$"{ResourceType.SENSORS}");
		serviceCollection.AddTransient<IResourceActionExecutor, SensorActionExecutor>(
			$"{ResourceType.SENSORS}:INSTALL");

		serviceCollection.AddTransient<IResourceAdapter, OsUpdateApprovalAdapter>(
			$"{ResourceType.OSUPDATE}");
		serviceCollection.AddTransient<IResourceActionExecutor, OsUpdateApprovalExecutor>(
			$"{ResourceType.OSUPDATE}:INSTALL");

		// Targeted system updates add a STOP_TRACKING action alongside INSTALL, giving them a key
		// set that differs from the other resource types.
		serviceCollection.AddTransient<IResourceAdapter, TargetedSystemUpdateAdapter>(
			$"{ResourceType.TARGETED_SYSTEM_UPDATE}");
		serviceCollection.AddTransient<IResourceActionExecutor, InstallTargetedSystemUpdateExecutor>(
			$"{ResourceType.TARGETED_SYSTEM_UPDATE}:INSTALL");
		serviceCollection.AddTransient<IResourceActionExecutor, StopTrackingTargetedSystemUpdateExecutor>(
			$"{ResourceType.TARGETED_SYSTEM_UPDATE}:STOP_TRACKING");

		serviceCollection.AddTransient<IDeploymentStatusReporter, DeploymentStatusReporter>();

		// Register Entitlement services
		serviceCollection.TryAddTransient<IEntitlementSynchronizer, EntitlementSynchronizer>();
		serviceCollection.TryAddTransient<IEntitlementApiService, EntitlementApiService>();
		serviceCollection.TryAddSingleton<IEntitlementSynchronizerFactory, EntitlementSynchronizerFactory>();
		// The factory runs once and its single EntitlementSynchronizationState is handed to every
		// consumer, so any state they keep in it is shared between them.
		serviceCollection.TryAddSingleton(_ => new EntitlementSynchronizationState());
		serviceCollection.TryAddTransient<IActionOrchestrator, ActionOrchestrator>();
		serviceCollection.TryAddTransient<IEntitlementProvider, EntitlementProvider>();

		// Register TimeWindow adapter
		serviceCollection.AddTransient<IResourceAdapter, TimeWindowAdapter>(
			$"{ResourceType.TIME_WINDOW}");

		// Register Policies
		serviceCollection.AddScoped<IDriftActionProcessorExecutionPolicy, PermanentBlockProcessorPolicy>();
		serviceCollection
			.AddScoped<IDriftActionProcessorExecutionPoliciesFactory, DriftActionProcessorExecutionPoliciesFactory>();


		serviceCollection.TryAddTransient<IDmApplicationInstaller, DmApplicationInstaller>();
		serviceCollection.TryAddTransient<IDmApplicationUninstaller, DmApplicationUninstaller>();
		serviceCollection.TryAddTransient<IOsUpdateApprovalHandler, OsUpdateApprovalHandler>();
		serviceCollection.TryAddTransient<IActionService, ActionService>();
		serviceCollection.TryAddTransient<IActionStore, ActionStore.ActionStore>();
		// Registers a fixed instance. Because this is Add rather than TryAdd, it is appended after
		// any host registration, and a single-service resolution returns the last one.
		serviceCollection.AddSingleton<IAdminActionProvider>(NullAdminActionProvider.Instance);

		// Register Workflow Provider
		serviceCollection.TryAddTransient<IWorkflowTriggerSchedulerProvider, Provider.LiteDB.WorkflowTriggerSchedulerProvider>();
		serviceCollection.TryAddTransient<IWorkflowConfigProvider, WorkflowConfigProvider>();

		serviceCollection.TryAddTransient<IWorkflowActionsHelper, WorkflowActionsHelper>();
		serviceCollection.TryAddTransient<ICleanActionStore, CleanActionStore>();
		// Overrides, workflow trigger schedules, conflict state and actions use Provider.LiteDB
		// implementations, so their data goes through LiteDB.
		serviceCollection.TryAddTransient<IOverrideRepository, Provider.LiteDB.OverrideProvider>();

		serviceCollection.TryAddTransient<IManageSeededResourcesCache, SeededResourcesCacheManager>();
		serviceCollection.TryAddTransient<IWorkflowResourceActionHelper, WorkflowResourceActionHelper>();
		serviceCollection.TryAddTransient<IManageEntitlementCache, EntitlementCacheManager>();

		serviceCollection.TryAddTransient<IDsmLastSyncHandler, DsmLastSyncHandler>();

		// Register IActionExecutor factory
		serviceCollection.TryAddTransient<IResolveActionExecutor, ResourceActionExecutorFactory>();

		// Register Sensor Action Executor
		serviceCollection.AddTransient<IResourceActionExecutor, SensorActionExecutor>(
			$"{ResourceType.SENSORS}:INSTALL");

		serviceCollection.AddTransient<IResolveActionExecutor, ResourceActionExecutorFactory>();

		serviceCollection.AddTransient<IEntitlementService, EntitlementService>();
		serviceCollection.AddTransient<IOverrideService, OverrideService>();
		serviceCollection.AddTransient<IOverrideProcessor, OverrideProcessor>();

		serviceCollection.AddTransient<IDeviceMaintenanceModeConfiguration, DeviceMaintenanceModeConfiguration>();
		serviceCollection.TryAddTransient<ITaskScheduler, DsmTaskScheduler>();
		serviceCollection.AddTransient<IConflictStateRepository, Provider.LiteDB.DsmConflictStateProvider>();
		serviceCollection.AddTransient<IConflictStateProvider, ConflictStateProvider>();
		serviceCollection.TryAddSingleton<IEventLogPublisher, EventLogPublisher>();
		serviceCollection.AddTransient<IUserGroupProvider, UserGroupsProvider>();
		// Plain Add appends EmptyOverrideProvider even when a host already registered an
		// IOverrideProvider, which makes it the one returned by a single resolution.
		serviceCollection.AddTransient<IOverrideProvider, EmptyOverrideProvider>();

		serviceCollection.TryAddSingleton<ResourceMigrationOperations>();
		serviceCollection.TryAddTransient<IEntitlementsPreparer, EntitlementsPreparer>();
		serviceCollection.AddTransient<IOverridesV2Service, OverridesV2Service>();
		serviceCollection.AddTransient<IDriftActionProcessor, PermanentBlockActionProcessor>();
		serviceCollection.AddTransient<IOverrideSyncApiClient, OverrideSyncApiClient>();
		serviceCollection.AddTransient<ILocalCheckpointStore, OverrideSyncLocalCheckpointStore>();
		serviceCollection.AddTransient<IDriftActionProcessorPipeline, DriftActionProcessorPipeline>();
		// The action definitions are built right away, while this method runs, rather than when a
		// service is first resolved.
		var actionDefinition = ActionDefinitionConfiguration.RegisterActionDefinitionsForWinRT();
		serviceCollection.AddSingleton(actionDefinition);
		// The same object is registered as a singleton and also stored through SetInstance, so
		// code that does not go through the container sees the identical definitions.
		ActionDefinition.SetInstance(actionDefinition);

		serviceCollection.AddTransient<IOfflineDomainJoinBlobGenerator, OfflineDomainJoinBlobGenerator>();

		// Register LiteDB Message Queue Services
		// Register a single instance of ConfigurePersistentQueueLiteDB
		serviceCollection.TryAddSingleton<IConfigurePersistentQueueLiteDb, ConfigurePersistentQueueLiteDB>();
		serviceCollection.AddPersistentQueueLiteDb();


		// The configuration is built once here with four mapping profiles. The lambda at the
		// IMapper registration captures it.
		var mapperConfig = new MapperConfiguration(cfg =>
		{
			// Applies ApplyDefaultMaxDepth before the four profiles are added.
			cfg.ApplyDefaultMaxDepth();
			cfg.AddProfile(new ResourcesMetaDataResponseV1ModelMapper());
			cfg.AddProfile(new ResourcesMetaDataResponseV2ModelMapper());
			cfg.AddProfile(new ResourcesMetaDataResponseV3ModelMapper());
			cfg.AddProfile(new AuditContextApiToAuditContextMapper());
		});

		// Define how to construct IMapper
		serviceCollection.TryAddSingleton<IMapper>(_ => mapperConfig.CreateMapper());

		// The service type is inferred from GetSubscriber's declared return type. The lambda runs
		// on first resolution, after every registration in this method, so the queue operations
		// registered further down are already available.
		serviceCollection.TryAddSingleton(sp =>
		{
			// GetService returns null instead of throwing when nothing is registered, so the
			// subscriber factory could receive a null queue.
			var queueOperations = sp.GetService<IQueueOperations<SyncRequestMessage>>();

			// The queue name "SyncRequestQueue" matches the publisher registered for
			// SyncRequestMessage, so this subscriber reads what that publisher writes. "Sync-DSM"
			// is the subscriber name.
			var subscriberFactory = new SubscriberFactory<SyncRequestMessage>(
				"SyncRequestQueue",
				"Sync-DSM",
				TimeSpan.FromSeconds(2),
				queueOperations,
				sp.GetService<Microsoft.Extensions.Logging.ILoggerFactory>());


			return subscriberFactory.GetSubscriber();
		});

		serviceCollection.TryAddSingleton(sp =>
		{
			var queueOperations = sp.GetService<IQueueOperations<OverrideCreationMessage>>();

			// Subscribes to "OverrideCreationQueue" as "DSM". That is the same queue name the
			// OverrideCreationMessage publisher is built with.
			var subscriberFactory = new SubscriberFactory<OverrideCreationMessage>(
				"OverrideCreationQueue",
				"DSM",
				TimeSpan.FromSeconds(2),
				queueOperations, sp.GetService<Microsoft.Extensions.Logging.ILoggerFactory>());


			return subscriberFactory.GetSubscriber();
		});
		serviceCollection.TryAddSingleton(sp =>
		{
			var queueOperations = sp.GetService<IQueueOperations<OverrideDeletionMessage>>();

			// Subscribes to "OverrideDeletionQueue" as "DSM", pairing with the
			// OverrideDeletionMessage publisher further down.
			var subscriberFactory = new SubscriberFactory<OverrideDeletionMessage>(
				"OverrideDeletionQueue",
				"DSM",
				TimeSpan.FromSeconds(2),
				queueOperations, sp.GetService<Microsoft.Extensions.Logging.ILoggerFactory>());


			return subscriberFactory.GetSubscriber();
		});
		// The observer gets the override-creation subscriber, the override processor, the
		// sync-request publisher and the conflict-state repository. Only the logger is resolved
		// with GetRequiredService, so only a missing logger throws; other missing services arrive
		// as null.
		serviceCollection.TryAddSingleton(sp =>
			new OverrideCreationAsyncObserver(
				sp.GetService<ISubscriber<OverrideCreationMessage>>(),
				sp.GetRequiredService<ILogger<OverrideCreationAsyncObserver>>(),
				sp.GetService<IOverrideProcessor>(),
				"WORKFLOW-DSM",
				sp.GetService<IPublisher<SyncRequestMessage>>(),
				sp.GetService<IConflictStateRepository>(),
				14400
			));

		// Unlike the creation observer, the deletion observer takes no conflict-state repository
		// and no numeric argument.
		serviceCollection.TryAddSingleton(sp => new OverrideDeletionAsyncObserver(
			sp.GetService<ISubscriber<OverrideDeletionMessage>>(),
			sp.GetRequiredService<ILogger<OverrideDeletionAsyncObserver>>(),
			sp.GetService<IOverrideProcessor>(),
			"WORKFLOW-DSM",
			sp.GetService<IPublisher<SyncRequestMessage>>()
		));
		serviceCollection.TryAddSingleton(sp =>
		{
			// The onboarding subscriber reads "OnboardingQueue" as "Onboarding-DSM", the same
			// queue the onboarding publisher writes.
			var queueOperations = sp.GetService<IQueueOperations<OnboardingStatusChangeMessage>>();

			var subscriberFactory = new SubscriberFactory<OnboardingStatusChangeMessage>(
				"OnboardingQueue",
				"Onboarding-DSM",
				TimeSpan.FromSeconds(2),
				queueOperations,
				sp.GetService<Microsoft.Extensions.Logging.ILoggerFactory>());


			return subscriberFactory.GetSubscriber();
		});

		// Sync request message observer
		serviceCollection.TryAddSingleton<ISyncMessageRequestObserver, SyncRequestMessageObserver>();


		// Register IQueueOperations and PublisherFactory for OverrideCreationMessage
		serviceCollection.TryAddTransient<LockHelper>();
		// Queue operations and persistence are transient. Each publisher or subscriber factory
		// captures the instance it was given on first resolution, because those consumers are
		// singletons.
		serviceCollection.TryAddTransient<IQueueOperations<OverrideCreationMessage>, QueueOperations<OverrideCreationMessage>>();
		serviceCollection
			.TryAddTransient<IMessagePersistence<OverrideCreationMessage>, MessagePersistence<OverrideCreationMessage>>();
		// This overload takes the service Type and a factory, so one publisher for
		// "OverrideCreationQueue" is built on first request and then reused.
		serviceCollection.TryAddSingleton(typeof(IPublisher<OverrideCreationMessage>),
			x =>
			{
				return new PublisherFactory<OverrideCreationMessage>("OverrideCreationQueue",
						x.GetService<IQueueOperations<OverrideCreationMessage>>(), x.GetService<Microsoft.Extensions.Logging.ILoggerFactory>())
					.GetPublisher();
			});

		// Register IQueueOperations and PublisherFactory for OverrideDeletionMessage
		serviceCollection.TryAddTransient<IQueueOperations<OverrideDeletionMessage>, QueueOperations<OverrideDeletionMessage>>();
		serviceCollection
			.TryAddTransient<IMessagePersistence<OverrideDeletionMessage>, MessagePersistence<OverrideDeletionMessage>>();
		serviceCollection.TryAddSingleton(typeof(IPublisher<OverrideDeletionMessage>),
			x =>
			{
				return new PublisherFactory<OverrideDeletionMessage>("OverrideDeletionQueue",
						x.GetService<IQueueOperations<OverrideDeletionMessage>>(), x.GetService<Microsoft.Extensions.Logging.ILoggerFactory>())
					.GetPublisher();
			});

		// Register IQueueOperations and PublisherFactory for SyncRequestMessage
		serviceCollection.TryAddTransient<IQueueOperations<SyncRequestMessage>, QueueOperations<SyncRequestMessage>>();
		serviceCollection
			.TryAddTransient<IMessagePersistence<SyncRequestMessage>, MessagePersistence<SyncRequestMessage>>();
		// The publisher writes "SyncRequestQueue". The overrides observers take this publisher, so
		// override messages can lead to sync requests on the queue that the "Sync-DSM" subscriber
		// reads.
		serviceCollection.TryAddSingleton(typeof(IPublisher<SyncRequestMessage>),
			x =>
			{
				return new PublisherFactory<SyncRequestMessage>("SyncRequestQueue",
						x.GetService<IQueueOperations<SyncRequestMessage>>(), x.GetService<Microsoft.Extensions.Logging.ILoggerFactory>())
					.GetPublisher();
			});
		// Register IQueueOperations and PublisherFactory for Action Feedback
		// Register Workflow feedback from DSm
		serviceCollection
			.TryAddTransient<IQueueOperations<ResourceActionResultMessage>,
				QueueOperations<ResourceActionResultMessage>>();
		serviceCollection
			.TryAddTransient<IMessagePersistence<ResourceActionResultMessage>,
				MessagePersistence<ResourceActionResultMessage>>();
		// Action results go to "ResourceActionResultQueue". The subscriber named "WORKFLOW"
		// registered below reads that queue.
		serviceCollection.TryAddSingleton(typeof(IPublisher<ResourceActionResultMessage>),
			x =>
			{
				return new PublisherFactory<ResourceActionResultMessage>(
						"ResourceActionResultQueue",
						x.GetService<IQueueOperations<ResourceActionResultMessage>>(), x.GetService<Microsoft.Extensions.Logging.ILoggerFactory>())
					.GetPublisher();
			});
		// Register Action Feedback handlers
		serviceCollection.AddDsmFeedbackHandlersExtensions();
		serviceCollection.TryAddTransient<ISyncExecutor, SyncExecutor>();
		// Subscribes to "ResourceActionResultQueue" as "WORKFLOW". The workflow feedback observer
		// registered next is a singleton.
		serviceCollection.TryAddSingleton(sp =>
		{
			var queueOperations = sp.GetService<IQueueOperations<ResourceActionResultMessage>>();

			var subscriberFactory = new SubscriberFactory<ResourceActionResultMessage>(
				"ResourceActionResultQueue",
				"WORKFLOW",
				TimeSpan.FromSeconds(2),
				queueOperations, sp.GetService<Microsoft.Extensions.Logging.ILoggerFactory>());


			return subscriberFactory.GetSubscriber();
		});
		// Registered by interface and implementation type, so the container builds it from its
		// constructor once and reuses it.
		serviceCollection.TryAddSingleton<IWorkflowFeedbackFromDsmAsyncObserver,
			WorkflowFeedbackFromDsmAsyncObserver>();
		serviceCollection
			.TryAddSingleton<ICRClearStateScheduler, CRClearStateScheduler>();

		serviceCollection.TryAddTransient<IWorkflowMigrator, WorkflowMigrator>();
		serviceCollection.TryAddTransient<IWorkflowResourceMigrator, WorkflowResourceMigrator>();

		serviceCollection
			.TryAddSingleton<IDesiredStateEventPublisher, DesiredStateEventPublisher>();
		// Both event publishers are singletons, so one instance of each is shared by everything
		// that resolves it.
		serviceCollection.TryAddSingleton<IActionEventPublisher, ActionEventPublisher>();
		serviceCollection.TryAddSingleton<IHelper, Helper>();
		serviceCollection.TryAddTransient<IResourceValidationProvider, ResourceValidationProvider>();
		serviceCollection.TryAddTransient<IDeviceReassignmentStateHandler, DeviceReassignmentStateHandler>();

		// Register OnboardingStatusChangeObserver and DeploymentStatusFlusher
		serviceCollection.TryAddSingleton<IOnboardingStatusChangeObserver, OnboardingStatusChangeObserver>();
		// Registered by concrete type, so consumers must ask for DeploymentStatusFlusher itself
		// rather than an interface.
		serviceCollection.TryAddSingleton<DeploymentStatusFlusher>();

		// Register IQueueOperations and PublisherFactory for OnboardingStatusChangeMessage
		serviceCollection
			.TryAddTransient<IQueueOperations<OnboardingStatusChangeMessage>,
				QueueOperations<OnboardingStatusChangeMessage>>();
		serviceCollection
			.TryAddTransient<IMessagePersistence<OnboardingStatusChangeMessage>,
				MessagePersistence<OnboardingStatusChangeMessage>>();
		// The onboarding publisher writes "OnboardingQueue". OnboardingStateChangePublisher is
		// registered right after it.
		serviceCollection.TryAddSingleton(typeof(IPublisher<OnboardingStatusChangeMessage>),
			x =>
			{
				return new PublisherFactory<OnboardingStatusChangeMessage>("OnboardingQueue",
						x.GetService<IQueueOperations<OnboardingStatusChangeMessage>>(), x.GetService<Microsoft.Extensions.Logging.ILoggerFactory>())
					.GetPublisher();
			});
		serviceCollection.TryAddSingleton<IOnboardingStateChangePublisher, OnboardingStateChangePublisher>();

		// The sync message handler is registered under a fixed string key, alongside any other
		// IHubMessageHandler registrations.
		serviceCollection
			.AddTransient<IHubMessageHandler, DsmSyncMessageHandler>("LORDADEX.Hub.DSM.Sync");

		// The shared registrations are added last, and the collection they return is what callers
		// of this method get back.
		return serviceCollection.AddCommonDsmServiceCollectionExtensions();
	}

	/// <summary>
	/// Registers four install and uninstall feedback classes, a singleton profile feedback handler,
	/// and a delegate that picks one of the four classes from a resource type and an action name.
	/// </summary>
	public static IServiceCollection AddDsmFeedbackHandlersExtensions(this IServiceCollection serviceCollection)
	{
		serviceCollection.TryAddTransient<InstallApplication>();
		serviceCollection.TryAddTransient<InstallProfile>();
		serviceCollection.TryAddTransient<UnInstallApplication>();
		serviceCollection.TryAddTransient<UnInstallProfile>();
		// ProfileFeedbackHandler is a singleton, unlike the four transient feedback classes above
		// it.
		serviceCollection.TryAddSingleton<IProfileFeedbackResultHandler, ProfileFeedbackHandler>();
		serviceCollection
			.AddTransient<Func<ContractsResourceType, string, IFeedbackResultHandler>>(sp =>
			{
				// The returned lambda captures the provider that resolved the delegate and calls
				// it each time the lambda is invoked. The action is lowercased before matching, so
				// (PROFILES, "Remove") becomes "remove" and yields UnInstallProfile. Any other
				// action or resource type yields null. A null action throws only for APPS or
				// PROFILES, because only those branches call ToLowerInvariant.
				return (resourceType, action) => resourceType switch
				{
					ContractsResourceType.APPS => action.ToLowerInvariant() switch
					{
						"install" => sp.GetRequiredService<InstallApplication>(),
						"remove" => sp.GetRequiredService<UnInstallApplication>(),
						_ => null
					},
					ContractsResourceType.PROFILES => action.ToLowerInvariant() switch
					{
						"install" => sp.GetRequiredService<InstallProfile>(),
						"remove" => sp.GetRequiredService<UnInstallProfile>(),
						_ => null
					},
					_ => null
				};
			});
		// Returns the collection so that AddDsmServiceCollectionExtensions can continue
		// registering after this call.
		return serviceCollection;
	}
}
