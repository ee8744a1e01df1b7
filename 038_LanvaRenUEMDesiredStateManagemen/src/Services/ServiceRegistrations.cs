/*
 * Wires the desired-state services into dependency injection and holds the table that maps each
 * resource type to its concrete per-type classes. RegisterDefaults registers those classes under
 * their own types, so ResourceTypeBasedFactory can resolve whichever one matches a requested
 * interface. It also adds a delegate that picks a conflicts resolver by resource type. The map is
 * built once, on first use of the class, by chaining Append calls on a new Dictionary.
 */
using LanvaRen.UEM.DesiredStateManagement.Entity;
using LanvaRen.UEM.DesiredStateManagement.Services.Actions;
using LanvaRen.UEM.DesiredStateManagement.Services.ConflictResolution;
using LanvaRen.UEM.DesiredStateManagement.Services.DesiredState;
using LanvaRen.UEM.DesiredStateManagement.Services.EventLog;
using LanvaRen.UEM.DesiredStateManagement.Services.Entitlements;
using LanvaRen.UEM.DesiredStateManagement.Services.GlobalOverrides;
using LanvaRen.UEM.DesiredStateManagement.Services.Overrides;
using LanvaRen.UEM.DesiredStateManagement.Services.OverrideSync;
using LanvaRen.UEM.DesiredStateManagement.Messaging;
using LanvaRen.UEM.DesiredStateManagement.Scheduler;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace LanvaRen.UEM.DesiredStateManagement.Services
{
    [ExcludeFromCodeCoverage]
    public static class ServiceRegistrations
    {
        /// <summary>
        /// APPS, PROFILES, PROVISIONING_PRODUCT, TIME_WINDOW and WORKFLOWS each list a drift
        /// calculator and an entitlement class; the other six keys list only a drift calculator.
        /// For those six, a request for an interface that only the entitlement classes implement
        /// finds no match and throws NotSupportedException, as with BOOKS. A repeated key makes
        /// Dictionary.Add throw during static initialization, which surfaces as
        /// TypeInitializationException on the first use of the class.
        /// </summary>
        internal static readonly IReadOnlyDictionary<ResourceType, IReadOnlyCollection<Type>> ResourceTypeServiceMap =
            new Dictionary<ResourceType, IReadOnlyCollection<Type>>()
                .Append(ResourceType.APPS,
                    typeof(AppsDriftCalculator),
                    typeof(AppsResourceEntitlement))
                .Append(ResourceType.BOOKS,
                    typeof(BookDriftCalculator))
                .Append(ResourceType.PROFILES,
                    typeof(ProfileDriftCalculator),
                    typeof(ProfileResourceEntitlement))
                .Append(ResourceType.PROVISIONING_PRODUCT,
                    typeof(ProvisioningProductDriftCalculator),
                    typeof(ProductResourceEntitlement))
                .Append(ResourceType.TIME_WINDOW,
                    typeof(TimeWindowDriftCalculator),
                    typeof(TimeWindowResourceEntitlement))
                .Append(ResourceType.WORKFLOWS,
                    typeof(WorkflowDriftCalculator),
                     typeof(WorkflowResourceEntitlement))
                .Append(ResourceType.SENSORS,
                    typeof(SensorDriftCalculator))
                .Append(ResourceType.SCRIPTS,
                    typeof(ScriptDriftCalculator))
                .Append(ResourceType.UPDATE_POLICY,
                    typeof(UpdatePolicyDriftCalculator))
                .Append(ResourceType.TARGETED_SYSTEM_UPDATE,
                    typeof(TargetedSystemUpdateDriftCalculator))
                .Append(ResourceType.ASSET,
                    typeof(AssetDriftCalculator))
                ;

        public static IServiceCollection RegisterDefaults(this IServiceCollection services)
        {
            // Every concrete class named in ResourceTypeServiceMap is registered here under its
            // own type, because the factory resolves by concrete class and GetRequiredService
            // throws for one left out. The open-generic registration makes any
            // IResourceTypeBasedFactory<T> resolve to ResourceTypeBasedFactory<T>. The two
            // conflicts resolvers are registered as themselves so that the delegate from
            // AddConflictsResolvers can resolve them. All of these registrations are scoped except
            // the override sync orchestrator, which is a singleton.
            return services
                    .AddScoped<IActionProvider, ActionProvider>()
                    .AddScoped<ICRStateManager, CRStateManager>()
                    .AddScoped<IConflictResolver, ConflictResolver>()
                    .AddScoped<IOverrideService, OverrideService>()
                    .AddScoped<IConflictResolutionFeedbackProcessor, ConflictResolutionFeedbackProcessor>()
                    .AddScoped<IActionResultProcessor, ActionResultProcessor>()
                    .AddScoped<IOverrideProcessor, OverrideProcessor>()
                    .AddScoped<INoOpOverrideProcessor, NoOpOverrideProcessor>()
                    .AddScoped<IGlobalOverrideProcessor, GlobalOverrideProcessor>()
                    .AddScoped<IAdpDriftCalculator, AdpDriftCalculator>()
                    .AddScoped<IDsmFeedbackProcessor, DsmFeedbackProcessor>()
                    .AddScoped<AppsConflictsResolver>()
                    .AddScoped<DomainJoinConflictsResolver>()
                    .AddConflictsResolvers()
                    .AddScoped<IDsmEventLogBuilder, DsmEventLogBuilder>()
                    .AddScoped<IEventLogProvider, EventLogProvider>()
                    .AddScoped(typeof(IResourceTypeBasedFactory<>), typeof(ResourceTypeBasedFactory<>))
                    .AddScoped<AppsResourceEntitlement>()
                    .AddScoped<ProfileResourceEntitlement>()
                    .AddScoped<ProductResourceEntitlement>()
                    .AddScoped<WorkflowResourceEntitlement>()
                    .AddScoped<TimeWindowResourceEntitlement>()
                    .AddScoped<AppsDriftCalculator>()
                    .AddScoped<ProfileDriftCalculator>()
                    .AddScoped<ProvisioningProductDriftCalculator>()
                    .AddScoped<TimeWindowDriftCalculator>()
                    .AddScoped<WorkflowDriftCalculator>()
                    .AddScoped<BookDriftCalculator>()
                    .AddScoped<SensorDriftCalculator>()
                    .AddScoped<ScriptDriftCalculator>()
                    .AddScoped<UpdatePolicyDriftCalculator>()
                    .AddScoped<TargetedSystemUpdateDriftCalculator>()
                    .AddScoped<AssetDriftCalculator>()
                    .AddScoped<ITaskScheduleResultHandler, TaskScheduleResultHandler>()
                    .AddScoped<IDesiredResourceBuilder, DesiredResourceBuilder>()
                    .AddScoped<IDifferentialCalculator, DifferentialCalculator>()
                    .AddScoped<IDriftOutputProcessor, DriftOutputProcessor>()
                    .AddScoped<IDeviceMaintenanceModeProcessor, DeviceMaintenanceModeProcessor>()
                    .AddScoped<IEntitlementsFilter, EntitlementsFilter>()
                    .AddSingleton<IOverrideSyncOrchestrator, OverrideSyncOrchestrator>();
        }

        private static IServiceCollection AddConflictsResolvers(this IServiceCollection serviceCollection)
        {
            // The registration is a delegate, not a resolver: consumers receive a Func and call it
            // with a resource type. Because the registration is scoped, the provider passed to
            // this lambda belongs to the current scope, and the resolvers it returns come from
            // that same scope.
            serviceCollection.AddScoped<Func<ResourceType, IResourceConflictsResolver>>(sp =>
            {
                return resourceType =>
                {
                    switch (resourceType)
                    {
                        // This switch chooses conflict resolvers independently of
                        // ResourceTypeServiceMap; DOMAIN_JOIN_CONFIG appears here but has no map
                        // entry.
                        case ResourceType.APPS:
                            return sp.GetRequiredService<AppsConflictsResolver>();
                        case ResourceType.DOMAIN_JOIN_CONFIG:
                            return sp.GetRequiredService<DomainJoinConflictsResolver>();
                        default:
                            // Every resource type other than APPS and DOMAIN_JOIN_CONFIG gets null
                            // instead of an exception, so callers have to check the result for
                            // null before using it.
                            return null;
                    }
                };
            });

            return serviceCollection;
        }

        /// <summary>
        /// Adds one entry and returns the same dictionary so that calls can be chained. The params
        /// array itself becomes the entry's collection, so Append(ResourceType.BOOKS,
        /// typeof(BookDriftCalculator)) stores a one-element array. Dictionary.Add throws
        /// ArgumentException if the resource type is already present.
        /// </summary>
        private static Dictionary<ResourceType, IReadOnlyCollection<Type>> Append(
            this Dictionary<ResourceType, IReadOnlyCollection<Type>> source,
            ResourceType resourceType,
            params Type[] serviceTypes)
        {
            source.Add(resourceType, serviceTypes);
            return source;
        }
    }
}
