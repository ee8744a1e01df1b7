using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using VELVEREN.Win32.TaskScheduler.Orchestrator;
using VELVEREN.Win32.Utilities;
using Xunit;

namespace Agent.Tests.TaskSchedulerEngine
{
    /// <summary>
    /// The DSM orchestrator's start (033) on a freshly enrolled device: no onboarding detail is stored yet.
    /// Its collaborators are stand-ins that record the calls.
    /// </summary>
    public class DsmOrchestratorTests
    {
        [Fact]
        public async Task Start_WithTheServersOnboardingFeature_AndNoStoredDetail_WaitsForTheOnboardingStatus_AndSchedulesTheSync()
        {
            var calls = new List<string>();
            var services = new ServiceCollection().AddLogging().AddSingleton<IWin32TaskScheduler>(new EnrolledStart());
            foreach (var type in typeof(DsmOrchestrator).GetConstructors().Single().GetParameters().Select(p => p.ParameterType)
                         .Where(t => t.IsInterface && t != typeof(IServiceProvider) && t != typeof(IWin32TaskScheduler) && !t.IsGenericType))
            {
                services.AddSingleton(type, Recorder.Of(type, calls));
            }

            var orchestrator = ActivatorUtilities.CreateInstance<DsmOrchestrator>(services.BuildServiceProvider());
            await orchestrator.StartDSMAndWorkflowsAsync(TimeSpan.Zero);

            Assert.Contains("IOnboardingStatusChangeObserver.Subscribe", calls);
            Assert.Contains("IDsmScheduler.ScheduleAsync", calls);
        }

        /// <summary>
        /// Records each call; the DSM and workflow features and the server's onboarding feature are on, nothing is stored.
        /// </summary>
        private sealed class Recorder : RealProxy
        {
            private readonly List<string> calls;

            private Recorder(Type type, List<string> calls) : base(type) => this.calls = calls;

            public static object Of(Type type, List<string> calls) => new Recorder(type, calls).GetTransparentProxy();

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                var method = (MethodInfo)call.MethodBase;
                calls.Add(method.DeclaringType.Name + "." + method.Name);
                object answer = method.Name switch
                {
                    "GetFeatureKeyValue" => true,
                    "IsFeatureEnabledAsync" => Task.FromResult((string)call.Args[0] == "WindowsCustomOnboardingFeatureFlag"),
                    _ when method.ReturnType == typeof(Task) => Task.CompletedTask,
                    _ => null,
                };
                return new ReturnMessage(answer, null, 0, call.LogicalCallContext, call);
            }
        }
    }
}
