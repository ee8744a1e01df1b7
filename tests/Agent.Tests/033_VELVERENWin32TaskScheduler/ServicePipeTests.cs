using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Agent.Tests.DorriVel;
using EvviNo.Hub.Common;
using EvviNo.Hub.Sdk.ClientPlatform.Api;
using EvviNo.Hub.Sdk.ClientPlatform.Client;
using EvviNo.Hub.Win32Agent.AccountDetails;
using EvviNo.Hub.Win32Agent.ClientCommunication;
using EvviNo.WUA.DorriVel.HubInitialization.CommunicationSetting;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using VELVEREN.Win32.Agent.Entity.Ipc;
using VELVEREN.Win32.TaskScheduler;
using VELVEREN.Win32.Utilities;
using VELVEREN.Win32.Utilities.Pipes;
using VELVEREN.Win32.Utilities.Platforms.Windows.Wrapper.Implementation;
using VELVEREN.Win32.Utilities.SecurityManager;
using Xunit;
using HubApi = EvviNo.Hub.HubApi.Common;

namespace Agent.Tests.TaskSchedulerEngine
{
    /// <summary>
    /// The service's own pipe (SystemTasksHandler on the agent's pipe server) as the engine's start-up events start
    /// it, and what the Hub app's side sends on it; the handler's other services are stand-ins.
    /// </summary>
    public class ServicePipeTests : IClassFixture<ServicePipeTests.Service>
    {
        private const string PipeName = "TaskSchedulerIpcProcessor";

        private readonly Service service;

        public ServicePipeTests(Service service) => this.service = service;

        // Under Mono a pipe that failed to listen can still take a connection that no one answers.
        private static CancellationToken Timeout() => new CancellationTokenSource(10000).Token;

        /// <summary>
        /// The handler, started once for the class: under Mono a pipe's wait for a client does not end on cancellation.
        /// </summary>
        public sealed class Service : IDisposable
        {
            internal readonly Scheduler Scheduler = new Scheduler();
            internal readonly List<IpcEntity> SettingsRequests = new List<IpcEntity>();
            internal readonly TaskCompletionSource<object> SyncStatus = new TaskCompletionSource<object>();
            internal readonly SystemTasksHandler Handler;

            public Service()
            {
                var pipeServer = new PipeServer(StandIn<IProcessHelper>.Of((name, args) => null), new PipeAccessSecurityProvider(NullLogger<PipeAccessSecurityProvider>.Instance),
                    new StreamStringFactory(new DebugProtectedDataWrapper()), new NamedPipeServerStreamFactory(), NullLogger<PipeServer>.Instance);
                var given = new Dictionary<Type, object>
                {
                    [typeof(IWin32TaskScheduler)] = Scheduler,
                    [typeof(IPipeServer)] = pipeServer,
                    [typeof(IHandleCommunicationSetting)] = StandIn<IHandleCommunicationSetting>.Of((name, args) =>
                    {
                        SettingsRequests.Add((IpcEntity)args[0]);
                        return true;
                    }),
                    [typeof(IIpcHelper)] = new IpcHelper(StandIn<IProcessHelper>.Of((name, args) => null), StandIn<IIpcHelperLite>.Of((name, args) => null), NullLogger<IpcHelper>.Instance),
                    [typeof(ILogger<SystemTasksHandler>)] = NullLogger<SystemTasksHandler>.Instance,
                    // The account details refresh, one part of a manual sync, fails; the other services answer nothing.
                    [typeof(IServiceProvider)] = StandIn<IServiceProvider>.Of((name, args) => (Type)args[0] == typeof(IAccountDetailsHelper)
                        ? StandIn<IAccountDetailsHelper>.Of((member, values) => Task.FromException(new InvalidOperationException("No account details.")))
                        : NoAnswers((Type)args[0])),
                    [typeof(IHandlePostEnrollmentUi)] = StandIn<IHandlePostEnrollmentUi>.Of((name, args) =>
                    {
                        if (args.Length == 2 && "Evteto.Hub.Sync".Equals(args[0]))
                        {
                            SyncStatus.TrySetResult(args[1]);
                        }

                        return null;
                    }),
                };
                var parameters = typeof(SystemTasksHandler).GetConstructors().Single().GetParameters();
                Handler = (SystemTasksHandler)Activator.CreateInstance(typeof(SystemTasksHandler), parameters.Select(p => given.TryGetValue(p.ParameterType, out var value) ? value : NoAnswers(p.ParameterType)).ToArray());

                // The engine's start-up: the event it raises once the agent is set up.
                Scheduler.Raise(Win32AgentEvent.Initialize_Setup).Wait();
            }

            public void Dispose() => Scheduler.Raise(Win32AgentEvent.Service_Stopping).Wait();

            private static object NoAnswers(Type type) =>
                typeof(StandIn<>).MakeGenericType(type).GetMethod("Of").Invoke(null, new object[] { (Func<string, object[], object>)((name, args) => null) });
        }

        [Fact]
        public async Task ThePipeListens_OnceTheEngineRaisesItsSetupEvent()
        {
            var client = new IpcHelperLite(NullLogger<IpcHelperLite>.Instance, new StreamStringFactory(new DebugProtectedDataWrapper()));
            var response = await client.SendIpcMessageAsync<IpcResponse>(PipeName, new IpcEntity { IpcTypes = IpcTypes.None }, Timeout(), 5000);

            Assert.Equal("Success", response.Response);
        }

        [Fact]
        public async Task TheHubAppsPrerequisiteRequest_IsTheServicesClientSettingsRequest()
        {
            var hubClient = new HubApi.IpcHelperLite(new HubApi.ProtectedDataWrapper(), NullLogger<HubApi.IpcHelperLite>.Instance);

            // The request as the Hub app's client communication pre-requisite (112) sends it.
            var request = new HubApi.IpcEntity { IpcTypes = HubApi.IpcTypes.ClientSettings | HubApi.IpcTypes.EventTrigger, RequestObject = "settings" };
            var response = await hubClient.SendIpcMessageAsync<HubApi.IpcResponse>(PipeName, request, Timeout(), 5000);

            Assert.Equal(true, response.Response);
            Assert.Equal(IpcTypes.UpdateHubCommunicationSetting, Assert.Single(service.SettingsRequests).IpcTypes);
        }

        [Fact]
        public async Task AHubRequestNamedAfterThePipe_ReachesTheHandler()
        {
            var registrations = new List<MessageRegistration<HubRequestHandler>>();
            var client = StandIn<IClient>.Of((name, args) =>
            {
                registrations.Add((MessageRegistration<HubRequestHandler>)args[0]);
                return "subscription";
            });
            await new SystemTasksHandlerPlugin(service.Handler, NullLogger<SystemTasksHandlerPlugin>.Instance).OnStartup(client);

            // A program's request as the agent's IPC helper publishes it on the Hub.
            var registration = Assert.Single(registrations, r => r.Subscription.Name == PipeName);
            var response = await registration.Handler(new HubMessage { Name = PipeName, Content = new IpcEntity { IpcTypes = IpcTypes.None }.ToHubData() });

            Assert.Equal(MessageStatus.OK, response.Status);
        }

        [Fact]
        public async Task SyncNow_WhosePartsFail_IsReportedFailed()
        {
            // The account details refresh fails (the fixture's service provider).
            await service.Handler.ProcessRequestAsync(new IpcEntity { IpcTypes = IpcTypes.ServiceCommandReceivedV2, RequestObject = "SyncNow" });

            Assert.Same(service.SyncStatus.Task, await Task.WhenAny(service.SyncStatus.Task, Task.Delay(30000)));
            Assert.Equal("Failed", await service.SyncStatus.Task);
        }
    }
}
