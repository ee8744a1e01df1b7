using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Text;
using System.Threading.Tasks;
using EvviNo.Hub.Device.Management.Models;
using EvviNo.Hub.Device.Management.Providers;
using EvviNo.Hub.Win32Agent.ClientCommunication.Client;
using EvviNo.Hub.Win32Agent.DI;
using EvviNo.Hub.Win32Agent.Workflow;
using EvviNo.Hub.Win32Agent.Workflow.DI;
using LanvaRen.UEM.Microsoft.DependencyInjection.Extensions;
using LanvaRen.UEM.WorkflowEngine;
using LanvaRen.UEM.WorkflowEngine.Entity;
using LanvaRen.UEM.WorkflowEngine.Enums;
using LanvaRen.UEM.WorkflowEngine.Extensions;
using LanvaRen.UEM.WorkflowEngine.Interfaces;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using VELVEREN.Win32.Unified.Rest;
using VELVEREN.Win32.Utilities;
using VELVEREN.Win32.Utilities.DeviceSettingsProvider;
using VELVEREN.Win32.Utilities.Entitlement;
using VELVEREN.Win32.Utilities.Platforms.Windows.Environment;
using Xunit;
using IMessage = System.Runtime.Remoting.Messaging.IMessage;
using Task = System.Threading.Tasks.Task;

namespace Agent.Tests.Win32AgentWorkflow
{
    /// <summary>
    /// The workflow part as AddWin32AgentWorkflow registers it, over the agent's LiteDB storage (AddProvider):
    /// the server's entitlements and definitions come from a stand-in of the management server's REST answers,
    /// and the steps the server's definitions name run through the workflow engine.
    /// </summary>
    [Collection("BsonMapper.Global")]
    public class WorkflowSyncTests : IDisposable
    {
        private readonly string commonData = Path.Combine(Path.GetTempPath(), "workflow_" + Guid.NewGuid().ToString("N"));
        private readonly Server server = new Server();
        private readonly DeviceSettings device = new DeviceSettings { HostName = "uem.test", DeviceId = Guid.NewGuid().ToString() };

        public void Dispose()
        {
            (provider as IDisposable)?.Dispose();
            if (Directory.Exists(commonData))
            {
                Directory.Delete(commonData, true);
            }
        }

        private ServiceProvider provider;

        private Guid DeviceUuid => Guid.Parse(device.DeviceId);

        [Fact]
        public async Task Workflow_from_the_server_runs_its_steps_through_the_engine()
        {
            var workflowUuid = Guid.NewGuid();
            server.Entitle(workflowUuid, "1", Definition("Prepare", Record("Prepare", "Install"), Record("Install", null)));

            var result = await Sync().SyncWorkflowAsync(device);

            Assert.True(result.IsSuccess);
            Assert.Equal(new[] { "Prepare", "Install" }, Ran.ToArray());
            Assert.Equal(WorkflowStatus.Completed, (await Status.GetWorkflowStatusAsync(workflowUuid, DeviceUuid)).Status);
            Assert.Equal("token-1", server.TokenAsked);
        }

        [Fact]
        public async Task Blocked_workflow_is_resumed_by_the_blocked_workflow_sync()
        {
            var workflowUuid = Guid.NewGuid();
            server.Entitle(workflowUuid, "1", Definition("Prepare", Record("Prepare", "Install"), Record("Install", null)));
            Agent.GetRequiredService<Journal>().BlockOnce.Add("Install");

            await Sync().SyncWorkflowAsync(device);
            Assert.Equal(WorkflowStatus.Blocked, (await Status.GetWorkflowStatusAsync(workflowUuid, DeviceUuid)).Status);

            await Agent.GetRequiredService<Func<string, ISyncWorkflow>>()("IBlockedWorkflowExecutor").SyncWorkflowAsync(device);

            Assert.Equal(new[] { "Prepare", "Install", "Install" }, Ran.ToArray());
            Assert.Equal(WorkflowStatus.Completed, (await Status.GetWorkflowStatusAsync(workflowUuid, DeviceUuid)).Status);
        }

        [Fact]
        public async Task Blocked_workflow_waiting_on_a_deferred_install_is_left_blocked()
        {
            var workflowUuid = Guid.NewGuid();
            server.Entitle(workflowUuid, "1", Definition("Install", Record("Install", null)));
            var journal = Agent.GetRequiredService<Journal>();
            journal.BlockOnce.Add("Install");
            journal.BlockCode = WorkflowStepStatusCode.DEFERRED_INSTALL;

            await Sync().SyncWorkflowAsync(device);
            await Agent.GetRequiredService<Func<string, ISyncWorkflow>>()("IBlockedWorkflowExecutor").SyncWorkflowAsync(device);

            Assert.Equal(new[] { "Install" }, Ran.ToArray());
            Assert.Equal(WorkflowStatus.Blocked, (await Status.GetWorkflowStatusAsync(workflowUuid, DeviceUuid)).Status);
        }

        [Fact]
        public async Task New_version_runs_again_and_a_workflow_no_longer_entitled_is_deleted()
        {
            var kept = Guid.NewGuid();
            var dropped = Guid.NewGuid();
            server.Entitle(kept, "1", Definition("Install", Record("Install", null)));
            server.Entitle(dropped, "1", Definition("Other", Record("Other", null)));
            await Sync().SyncWorkflowAsync(device);

            server.Revoke(dropped);
            server.Entitle(kept, "2", Definition("Upgrade", Record("Upgrade", null)));
            await Sync().SyncWorkflowAsync(device);

            Assert.Equal(new[] { "Install", "Other", "Upgrade" }, Ran.OrderBy(n => n).ToArray());
            Assert.Equal("2", (await Agent.GetRequiredService<IWorkflowRepository>().GetWorkflowAsync(kept)).Version);
            Assert.Null(await Agent.GetRequiredService<IWorkflowRepository>().GetWorkflowAsync(dropped));
        }

        [Fact]
        public async Task Unchanged_entitlement_does_not_run_the_workflow_again()
        {
            var workflowUuid = Guid.NewGuid();
            server.Entitle(workflowUuid, "1", Definition("Install", Record("Install", null)));

            await Sync().SyncWorkflowAsync(device);
            await Sync().SyncWorkflowAsync(device);

            Assert.Equal(new[] { "Install" }, Ran.ToArray());
            Assert.Equal(1, server.DefinitionQueries);
        }

        [Theory]
        [InlineData(HttpStatusCode.Forbidden, false)]
        [InlineData(HttpStatusCode.OK, true)]
        public async Task Sync_fails_and_runs_nothing_when_the_server_refuses_or_leaves_workflows_to_DSM(HttpStatusCode status, bool dsmFlag)
        {
            server.Entitle(Guid.NewGuid(), "1", Definition("Install", Record("Install", null)));
            server.EntitlementStatus = status;
            server.DsmFlag = dsmFlag;

            var result = await Sync().SyncWorkflowAsync(device);

            Assert.False(result.IsSuccess);
            Assert.Empty(Ran);
            Assert.Equal(0, server.DefinitionQueries);
        }

        [Fact]
        public async Task Workflows_the_server_leaves_to_DSM_tell_the_DSM_scheduler_to_switch_to_DSM()
        {
            server.DsmFlag = true;

            var result = await Sync().SyncWorkflowAsync(device);

            Assert.Equal(EvviNo.Hub.Win32Agent.Common.FuncResult.ResultErrorCode.SwitchToDsm, result.ErrorInfo.ErrorCode);
        }

        [Fact]
        public async Task Definitions_the_server_cannot_give_leave_the_workflow_unregistered_until_the_next_sync()
        {
            var workflowUuid = Guid.NewGuid();
            server.Entitle(workflowUuid, "1", Definition("Install", Record("Install", null)));
            server.DefinitionStatus = HttpStatusCode.NotFound;

            await Sync().SyncWorkflowAsync(device);
            Assert.Null(await Agent.GetRequiredService<IWorkflowRepository>().GetWorkflowAsync(workflowUuid));

            server.DefinitionStatus = HttpStatusCode.OK;
            await Sync().SyncWorkflowAsync(device);

            Assert.Equal(new[] { "Install" }, Ran.ToArray());
        }

        private IServiceProvider Agent => provider ??= WithoutOtherTestsGenericHandlers(new ServiceCollection()
            .AddLogging()
            .AddSingleton<IEnvironmentWrapper>(new CommonDataIn(commonData))
            .AddSingleton((IDeviceManagementProvider)new Unused(typeof(IDeviceManagementProvider)).GetTransparentProxy())
            .AddWin32UtilitiesMinimum()
            .AddProvider()
            .AddWin32AgentWorkflow()
            .AddSingleton((IUemSecureRestClient)server.GetTransparentProxy())
            .AddTransient<IManageEntitlementCache, EntitlementCacheManager>() // as the DSM part registers it
            .AddTransient<ISuspendResumeNotificationWrapper, NoPowerEvents>()
            .AddSingleton((IDeviceSettingsProvider)new EnrolledDevice(device).GetTransparentProxy())
            .AddSingleton((IHandleCommunication)new HubApp().GetTransparentProxy())
            .AddSingleton<Journal>()
            .AddTransient<IStepExecutor, RecordingExecutor>("Test.Record"))
            .BuildServiceProvider();

        // The workflow DI scans every assembly that uses the engine, this test assembly too: the generic
        // handlers other test folders keep here are not the agent's.
        private static IServiceCollection WithoutOtherTestsGenericHandlers(IServiceCollection services)
        {
            foreach (var descriptor in services.Where(d => d.ImplementationType?.IsGenericTypeDefinition == true && d.ImplementationType.Assembly == typeof(WorkflowSyncTests).Assembly).ToList())
                services.Remove(descriptor);
            return services;
        }

        private ISyncWorkflow Sync() => Agent.GetRequiredService<ISyncWorkflow>();

        private IWorkflowStatusRepository Status => Agent.GetRequiredService<IWorkflowStatusRepository>();

        private Journal Ran => Agent.GetRequiredService<Journal>();

        private static string Record(string name, string next) =>
            $"\"{name}\": {{ \"Type\": \"Task\", \"Resource\": \"arn:test:Test.Record\", \"Parameters\": {{ \"name\": \"{name}\" }}, " +
            (next == null ? "\"End\": true }" : $"\"Next\": \"{next}\" }}");

        private static string Definition(string startAt, params string[] states) =>
            $"{{ \"Version\": \"2\", \"StartAt\": \"{startAt}\", \"States\": {{ {string.Join(", ", states)} }} }}";

        /// <summary>The steps the engine ran, by name; a step named in BlockOnce blocks the first time it runs.</summary>
        private sealed class Journal : ConcurrentQueue<string>
        {
            public HashSet<string> BlockOnce { get; } = new HashSet<string>();

            public WorkflowStepStatusCode BlockCode { get; set; } = WorkflowStepStatusCode.INSTALL_BLOCKED;
        }

        private sealed class RecordingExecutor : IStepExecutor
        {
            private readonly Journal journal;

            public RecordingExecutor(Journal journal) => this.journal = journal;

            public JObject Parameter { get; set; }

            public Task<WorkflowStepExecutionResult> ExecuteAsync(StepExecutionContext context)
            {
                var name = (string)Parameter["name"];
                journal.Enqueue(name);
                return Task.FromResult(journal.BlockOnce.Remove(name)
                    ? WorkflowStepExecutionResult.Block(journal.BlockCode)
                    : WorkflowStepExecutionResult.Next());
            }
        }

        /// <summary>
        /// The management server's answers to the workflow queries the agent posts: the entitled workflows and,
        /// for the workflows asked for, their definitions.
        /// </summary>
        private sealed class Server : RealProxy
        {
            private readonly Dictionary<Guid, (string Version, string Payload)> entitled = new Dictionary<Guid, (string, string)>();

            public Server() : base(typeof(IUemSecureRestClient)) { }

            public HttpStatusCode EntitlementStatus { get; set; } = HttpStatusCode.OK;

            public HttpStatusCode DefinitionStatus { get; set; } = HttpStatusCode.OK;

            public bool DsmFlag { get; set; }

            public int DefinitionQueries { get; private set; }

            public string TokenAsked { get; private set; }

            public void Entitle(Guid workflowUuid, string version, string payload) => entitled[workflowUuid] = (version, payload);

            public void Revoke(Guid workflowUuid) => entitled.Remove(workflowUuid);

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                if (call.MethodName != "PostAsJsonAsync")
                {
                    return new ReturnMessage(new InvalidOperationException("not asked of the server here: " + call.MethodName), call);
                }

                var url = (string)call.Args[0];
                HttpResponseMessage response;
                if (url.Contains("/entitlements/query"))
                {
                    response = Answer(EntitlementStatus, new
                    {
                        workflows = entitled.Select(e => new { resource_id = e.Key, version = e.Value.Version }),
                        is_dsm_feature_flag_enabled = DsmFlag,
                        access_token = "token-1",
                    });
                }
                else if (url.Contains("/workflows/query"))
                {
                    DefinitionQueries++;
                    var body = JObject.FromObject(call.Args[1]);
                    TokenAsked = (string)body["access_token"];
                    var asked = body["workflow_uuids"].ToObject<Guid[]>();
                    response = Answer(DefinitionStatus, asked.Where(entitled.ContainsKey).Select(w => new
                    {
                        workflow_uuid = w,
                        name = "workflow " + w,
                        version = entitled[w].Version,
                        payload = entitled[w].Payload,
                    }));
                }
                else
                {
                    response = new HttpResponseMessage(HttpStatusCode.Created);
                }

                return new ReturnMessage(Task.FromResult(response), null, 0, call.LogicalCallContext, call);
            }

            private static HttpResponseMessage Answer(HttpStatusCode status, object body) =>
                new HttpResponseMessage(status) { Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json") };
        }

        /// <summary>The enrolled device's settings, as the agent's settings provider gives them.</summary>
        private sealed class EnrolledDevice : RealProxy
        {
            private readonly DeviceSettings settings;

            public EnrolledDevice(DeviceSettings settings) : base(typeof(IDeviceSettingsProvider)) => this.settings = settings;

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                return ((MethodInfo)call.MethodBase).ReturnType == typeof(Task<DeviceSettings>)
                    ? new ReturnMessage(Task.FromResult(settings), null, 0, call.LogicalCallContext, call)
                    : new ReturnMessage(new InvalidOperationException("not asked of the device settings here: " + call.MethodName), call);
            }
        }

        /// <summary>The Hub app the agent tells of workflow events; none is connected here, so events go nowhere.</summary>
        private sealed class HubApp : RealProxy
        {
            public HubApp() : base(typeof(IHandleCommunication)) { }

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                return call.MethodName == "PublishEventAsync"
                    ? new ReturnMessage(Task.CompletedTask, null, 0, call.LogicalCallContext, call)
                    : new ReturnMessage(new InvalidOperationException("not asked of the Hub app here: " + call.MethodName), call);
            }
        }

        /// <summary>Windows' suspend/resume notification (Powrprof) stands outside Mono: this one never fires.</summary>
        private sealed class NoPowerEvents : ISuspendResumeNotificationWrapper
        {
            public event SuspendResumeNotificationWrapper.DeviceNotifyCallbackRoutine SuspendResumeNotificationUpdated { add { } remove { } }

            public void Dispose()
            {
            }
        }

        /// <summary>The machine's common application data folder, moved to a folder of the test's own.</summary>
        private sealed class CommonDataIn : IEnvironmentWrapper
        {
            private readonly string folder;

            public CommonDataIn(string folder) => this.folder = folder;

            public string GetFolderPath(Environment.SpecialFolder specialFolder) =>
                specialFolder == Environment.SpecialFolder.CommonApplicationData ? folder : Environment.GetFolderPath(specialFolder);
        }

        /// <summary>A dependency the agent's helper takes but these jobs never call.</summary>
        private sealed class Unused : RealProxy
        {
            public Unused(Type type) : base(type) { }

            public override IMessage Invoke(IMessage msg) =>
                new ReturnMessage(new InvalidOperationException("not used here: " + ((IMethodCallMessage)msg).MethodName), (IMethodCallMessage)msg);
        }
    }
}
