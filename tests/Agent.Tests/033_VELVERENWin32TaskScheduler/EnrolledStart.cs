using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Agent.Tests.DorriVel;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.Utilities;

namespace Agent.Tests.TaskSchedulerEngine
{
    /// <summary>
    /// The engine's agent events at an enrolled agent's start, as the services it loads for them receive them.
    /// </summary>
    internal sealed class EnrolledStart : IWin32TaskScheduler, IDisposable
    {
        /// <summary>
        /// The events from the enrolled start-up on, in the engine's order (ReassignmentHandlerStartup and the others
        /// listed with the enrolled start-up are loaded for its first).
        /// </summary>
        public static readonly Win32AgentEvent[] FromTheEnrolledStartup =
        {
            Win32AgentEvent.Initialize_EnrolledStartup, Win32AgentEvent.ModuleRegistered, Win32AgentEvent.Initialize_StartBusinessThreads, Win32AgentEvent.Initialize_StartupDelayed,
        };

        /// <summary>
        /// The events a service listed without an event of its own receives: the engine loads it with the first event
        /// past the business threads' start.
        /// </summary>
        public static readonly IEnumerable<Win32AgentEvent> FromTheLaterRound = FromTheEnrolledStartup.Skip(1);

        private readonly CancellationTokenSource cancellation = new CancellationTokenSource();

        public event Func<Win32AgentContext, Task> OnWin32AgentEvent;

        public event Func<Task> ResetBusinessThreads { add { } remove { } }

        public IObservable<Win32AgentContext> AgentContext => throw new NotSupportedException();

        public CancellationToken Cancellation => cancellation.Token;

        public ManualResetEvent ContinueUpgradeEvent { get; } = new ManualResetEvent(true);

        public ManualResetEvent AgentEnrolledEvent { get; } = new ManualResetEvent(true);

        public AgentBehaviourType AgentBehaviour { get; set; }

        public async Task Raise(IEnumerable<Win32AgentEvent> events)
        {
            foreach (var agentEvent in events)
            {
                var context = new Win32AgentContext { Event = agentEvent, AgentBehaviour = AgentBehaviour, Enrolled = true };
                await Task.WhenAll(OnWin32AgentEvent.GetInvocationList().Cast<Func<Win32AgentContext, Task>>().Select(handler => handler(context)));
            }
        }

        public void Dispose() => cancellation.Cancel();

        /// <summary>
        /// Builds T with the given objects for the parameters of their types, loggers that log nothing and, for every
        /// other service, a stand-in answering by member name.
        /// </summary>
        public static T Build<T>(Func<string, object[], object> answer, params object[] given) => (T)Build(typeof(T), answer, given);

        private static object Build(Type type, Func<string, object[], object> answer, object[] given) =>
            Activator.CreateInstance(type, type.GetConstructors().Single().GetParameters().Select(p => p.ParameterType).Select(t =>
                given.FirstOrDefault(t.IsInstanceOfType)
                ?? (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(ILogger<>) ? typeof(NullLogger<>).MakeGenericType(t.GetGenericArguments()).GetField("Instance").GetValue(null)
                : t.IsInterface ? typeof(StandIn<>).MakeGenericType(t).GetMethod("Of").Invoke(null, new object[] { answer })
                : Build(t, answer, given))).ToArray());
    }
}
