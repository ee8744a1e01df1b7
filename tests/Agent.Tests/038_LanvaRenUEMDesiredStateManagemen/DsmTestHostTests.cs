using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Threading.Tasks;
using LanvaRen.UEM.DesiredStateManagement.Messaging;
using LanvaRen.UEM.DesiredStateManagement.Provider.ResourceValidation;
using LanvaRen.UEM.DesiredStateManagement.Repository;
using LanvaRen.UEM.DesiredStateManagement.Scheduler;
using LanvaRen.UEM.DesiredStateManagement.Services;
using LanvaRen.UEM.DesiredStateManagement.Services.Actions;
using LanvaRen.UEM.DesiredStateManagement.Services.ConflictResolution;
using LanvaRen.UEM.DesiredStateManagement.Services.DesiredState;
using LanvaRen.UEM.DesiredStateManagement.Services.DesiredState.DriftActionProcessors;
using LanvaRen.UEM.DesiredStateManagement.Services.DesiredState.DriftActionProcessors.ProcessorExecutionPolicies;
using LanvaRen.UEM.DesiredStateManagement.Services.EventLog;
using LanvaRen.UEM.DesiredStateManagement.Services.Overrides;
using IPublisherOf = LanvaRen.UEM.Messaging.IPublisher<LanvaRen.UEM.DesiredStateManagement.Messaging.Contracts.Action.ResourceActionResultMessage>;
using Microsoft.Extensions.DependencyInjection;

namespace Agent.Tests.DesiredStateManagement
{
    /// <summary>
    /// The DSM services as the agent registers them (RegisterDefaults plus the DSM classes the agent adds),
    /// with recording stand-ins for the agent's storage and publishers.
    /// </summary>
    internal sealed class DsmTestHost
    {
        public Fake<IActionRepository> Actions { get; } = new Fake<IActionRepository>();
        public Fake<IOverrideRepository> Overrides { get; } = new Fake<IOverrideRepository>();
        public Fake<IDesiredStateEventPublisher> DesiredStatePublisher { get; } = new Fake<IDesiredStateEventPublisher>();

        public IServiceProvider Build(Action<IServiceCollection> configure = null)
        {
            var published = Task.FromResult(LanvaRen.UEM.DesiredStateManagement.Result.Result.Ok);
            DesiredStatePublisher.Handlers["PublishAsync"] = _ => published;
            var actionEvents = new Fake<IActionEventPublisher>();
            actionEvents.Handlers["PublishAsync"] = _ => published;
            var services = new ServiceCollection().AddLogging();
            services.RegisterDefaults();
            services.AddTransient<IActionService, ActionService>();
            services.AddTransient<IActionOrchestrator, ActionOrchestrator>();
            services.AddSingleton<IAdminActionProvider>(NullAdminActionProvider.Instance);
            services.AddTransient<IConflictStateProvider, ConflictStateProvider>();
            services.AddTransient<IDriftActionProcessorPipeline, DriftActionProcessorPipeline>();
            services.AddScoped<IDriftActionProcessorExecutionPoliciesFactory, DriftActionProcessorExecutionPoliciesFactory>();

            services.AddSingleton(Actions.Object);
            services.AddSingleton(Overrides.Object);
            services.AddSingleton(DesiredStatePublisher.Object);
            services.AddSingleton(new Fake<IConflictStateRepository>().Object);
            services.AddSingleton(new Fake<IOverrideProvider>().Object);
            services.AddSingleton(new Fake<ITaskScheduler>().Object);
            services.AddSingleton(new Fake<IOnboardingStateChangePublisher>().Object);
            services.AddSingleton(new Fake<IResourceValidationProvider>().Object);
            services.AddSingleton(new Fake<IDeviceMaintenanceModeConfiguration>().Object);
            services.AddSingleton(new Fake<IEventLogPublisher>().Object);
            services.AddSingleton(actionEvents.Object);
            services.AddSingleton(new Fake<IActionStore>().Object);
            services.AddSingleton(new Fake<IPublisherOf>().Object);
            configure?.Invoke(services);
            return services.BuildServiceProvider().CreateScope().ServiceProvider;
        }
    }

    /// <summary>
    /// A recording stand-in for an interface: each call is kept; a call answers with its handler, else with
    /// a completed task, true, an empty list or null.
    /// </summary>
    internal sealed class Fake<T> : RealProxy where T : class
    {
        public Fake() : base(typeof(T))
        {
            Object = (T)GetTransparentProxy();
        }

        public T Object { get; }

        public List<(string Method, object[] Args)> Calls { get; } = new List<(string, object[])>();

        public Dictionary<string, Func<object[], object>> Handlers { get; } = new Dictionary<string, Func<object[], object>>();

        public override IMessage Invoke(IMessage msg)
        {
            var call = (IMethodCallMessage)msg;
            var method = (MethodInfo)call.MethodBase;
            Calls.Add((method.Name, call.Args));
            var result = Handlers.TryGetValue(method.Name, out var handler) ? handler(call.Args) : DefaultOf(method.ReturnType);
            return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
        }

        private static object DefaultOf(Type type)
        {
            if (type == typeof(Task))
            {
                return Task.CompletedTask;
            }

            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Task<>))
            {
                var inner = type.GetGenericArguments()[0];
                return typeof(Task).GetMethod(nameof(Task.FromResult)).MakeGenericMethod(inner).Invoke(null, new[] { DefaultOf(inner) });
            }

            if (type == typeof(bool))
            {
                return true;
            }

            if (type.IsGenericType && typeof(IEnumerable).IsAssignableFrom(type))
            {
                return Activator.CreateInstance(typeof(List<>).MakeGenericType(type.GetGenericArguments()[0]));
            }

            return type.IsValueType && type != typeof(void) ? Activator.CreateInstance(type) : null;
        }
    }
}
