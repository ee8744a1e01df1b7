using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Threading;
using System.Threading.Tasks;
using Core.Model;
using Core.Provider;
using EvviNo.Hub.Device.Management.Providers;
using EvviNo.Hub.Win32Agent.DI;
using LanvaRen.UEM.DesiredStateManagement.Entity;
using LanvaRen.UEM.DesiredStateManagement.Entity.Overrides;
using LanvaRen.UEM.WorkflowEngine;
using Microsoft.Extensions.DependencyInjection;
using Provider.LiteDB;
using VELVEREN.Win32.Agent.Entity.Script;
using VELVEREN.Win32.Utilities.Platforms.Windows.Environment;
using Xunit;
using IWorkflowRepository = LanvaRen.UEM.WorkflowEngine.Interfaces.IWorkflowRepository;

namespace Agent.Tests.ProviderLiteDb
{
    /// <summary>
    /// The agent's LiteDB providers as AddProvider registers them, over the agent's helper (which names the
    /// database file and keeps its key): what they write lands in hubagent.litedb and comes back from it
    /// after a restart.
    /// </summary>
    [Collection("BsonMapper.Global")]
    public class LiteDbProviderTests : IDisposable
    {
        private readonly string commonData = Path.Combine(Path.GetTempPath(), "provider_" + Guid.NewGuid().ToString("N"));

        private string DbFile => Path.Combine(commonData, "LanvaRen", "UnifiedAgent", "Data", "hubagent.litedb");

        public void Dispose() => Directory.Delete(commonData, true);

        [Fact]
        public async Task AgentSettings_LandInHubagentLitedb_AndComeBackAfterRestart()
        {
            using (var agent = Start())
            {
                Assert.True(await agent.GetRequiredService<IAgentSettingsProvider>().SaveAgentSettingAsync(new AgentSettingModel { Key = "ServerUrl", Value = "https://uem.example" }));
            }

            Assert.True(File.Exists(DbFile));
            using (var agent = Start())
            {
                Assert.Equal("https://uem.example", (await agent.GetRequiredService<IAgentSettingsProvider>().GetSettingsAsync("ServerUrl")).Value);
            }
        }

        [Fact]
        public void NewDatabase_IsBroughtToTheCurrentVersion()
        {
            using (var agent = Start())
            {
                var context = (LiteDbContextAsync)agent.GetRequiredService<IDbContext>().GetAsyncStorageContext();
                Assert.Equal(LiteDbContextAsync.DbVersion, context.Database.UserVersion);
            }
        }

        [Fact]
        public async Task AccessToken_IsKeptAsOneRow()
        {
            using (var agent = Start())
            {
                var tokens = agent.GetRequiredService<IAccessTokenProvider>();
                await tokens.SaveTokenAsync("token-1");
                await tokens.SaveTokenAsync("token-2");
            }

            using (var agent = Start())
            {
                Assert.Equal("token-2", (await agent.GetRequiredService<IAccessTokenProvider>().GetTokenAsync()).Token);
            }
        }

        [Fact]
        public async Task Sensors_ComeBackPerUser_AndDeleteAllClearsThem()
        {
            using (var agent = Start())
            {
                var sensors = agent.GetRequiredService<ICustomQueryProvider>();
                Assert.True(await sensors.AddDeviceSensorAsync(new List<CustomQueryDetailModel> { new CustomQueryDetailModel { Uuid = Guid.NewGuid().ToString(), Name = "disk" } }, "S-1-5-21-1"));

                Assert.Equal("disk", (await sensors.GetAllQueriesAsync("S-1-5-21-1")).Single().Name);
                Assert.Empty(await sensors.GetAllQueriesAsync("S-1-5-21-2"));

                await sensors.DeleteAllDeviceSensorsAsync();
                Assert.Empty(await sensors.GetAllQueriesAsync("S-1-5-21-1"));
            }
        }

        [Fact]
        public async Task Workflow_WithItsSteps_ComesBackAfterRestart_AndIsDeleted()
        {
            var workflowUuid = Guid.NewGuid();
            var stepUuid = Guid.NewGuid();
            using (var agent = Start())
            {
                Assert.True(await agent.GetRequiredService<IWorkflowRepository>().SaveWorkflowAsync(new Workflow
                {
                    WorkflowUuid = workflowUuid,
                    WorkflowName = "install",
                    StartAt = stepUuid,
                    Steps = new List<WorkflowStep> { new WorkflowStep { StepUuid = stepUuid, WorkflowUuid = workflowUuid, StepName = "download", End = true } },
                }));
            }

            using (var agent = Start())
            {
                var workflows = agent.GetRequiredService<IWorkflowRepository>();
                var workflow = await workflows.GetWorkflowAsync(workflowUuid);
                Assert.Equal("install", workflow.WorkflowName);
                Assert.Equal("download", workflow.Steps.Single().StepName);

                Assert.True(await workflows.DeleteWorkflowAsync(workflowUuid));
                Assert.Null(await workflows.GetWorkflowAsync(workflowUuid));
            }
        }

        [Fact]
        public async Task WorkflowSteps_CountAsExecutionCompletedOnlyWhenEachStepIs()
        {
            var workflowUuid = Guid.NewGuid();
            var device = Guid.NewGuid();
            var steps = new[] { Guid.NewGuid(), Guid.NewGuid() };
            using (var agent = Start())
            {
                Assert.True(await agent.GetRequiredService<IWorkflowRepository>().SaveWorkflowAsync(new Workflow
                {
                    WorkflowUuid = workflowUuid,
                    WorkflowName = "install",
                    StartAt = steps[0],
                    Steps = steps.Select(s => new WorkflowStep { StepUuid = s, WorkflowUuid = workflowUuid, StepName = "step" }).ToList(),
                }));
                var statuses = agent.GetRequiredService<LanvaRen.UEM.WorkflowEngine.Interfaces.IWorkflowStatusRepository>();
                DeviceWorkflowStep Status(Guid step, WorkflowStepStatus status) => new DeviceWorkflowStep { StepUuid = step, WorkflowUuid = workflowUuid, DeviceUuid = device, Status = status };

                await statuses.AddOrUpdateWorkflowStepStatusAsync(new[] { Status(steps[0], WorkflowStepStatus.ExecutionCompleted), Status(steps[1], WorkflowStepStatus.InProgress) });
                Assert.False(await statuses.CheckAllStepsInExecutionCompletedAsync(workflowUuid, device));

                await statuses.AddOrUpdateWorkflowStepStatusAsync(new[] { Status(steps[1], WorkflowStepStatus.ExecutionCompleted) });
                Assert.True(await statuses.CheckAllStepsInExecutionCompletedAsync(workflowUuid, device));
            }
        }

        [Fact]
        public async Task OverridePurge_TakesOnlyFinishedUemOverridesOfTheNamedResources()
        {
            Guid user = Guid.NewGuid(), device = Guid.NewGuid(), resource = Guid.NewGuid();
            Override Make(OverrideType type, OverrideStatus status, Guid resourceUuid) =>
                new Override { UserUuid = user, DeviceUuid = device, ResourceUuid = resourceUuid, OverrideType = type, Status = status, ActionType = "Install" };

            using (var agent = Start())
            {
                var overrides = agent.GetRequiredService<OverrideProvider>();
                Assert.True(await overrides.SaveAsync(new[]
                {
                    Make(OverrideType.Uem, OverrideStatus.TimedOut, resource),
                    Make(OverrideType.Uem, OverrideStatus.PENDING, resource),
                    Make(OverrideType.PERMANENT, OverrideStatus.FAILED, resource),
                    Make(OverrideType.Uem, OverrideStatus.FAILED, Guid.NewGuid()),
                }, CancellationToken.None));

                var purged = await overrides.DeleteAsync(new[] { new QueryFilterWithResourceAttributeModel { QueryFilterModel = new QueryFilterAttributeModel { UserUuid = user, DeviceUuid = device }, ResourceUuid = resource } }, CancellationToken.None);

                Assert.Equal(OverrideStatus.TimedOut, purged.Single().Status);
                Assert.Equal(3, (await overrides.LoadAllAsync(o => true, CancellationToken.None)).Count);
            }
        }

        [Fact]
        public async Task OverrideDelete_ForOneDeviceContext_KeepsTheOtherUsersOverrides()
        {
            Guid device = Guid.NewGuid(), resource = Guid.NewGuid(), user = Guid.NewGuid(), otherUser = Guid.NewGuid();
            using (var agent = Start())
            {
                var overrides = agent.GetRequiredService<OverrideProvider>();
                Assert.True(await overrides.SaveAsync(new[]
                {
                    new Override { UserUuid = user, DeviceUuid = device, ResourceUuid = resource, OverrideType = OverrideType.Uem, Status = OverrideStatus.PENDING, ActionType = "Install" },
                    new Override { UserUuid = otherUser, DeviceUuid = device, ResourceUuid = resource, OverrideType = OverrideType.Uem, Status = OverrideStatus.PENDING, ActionType = "Install" },
                }, CancellationToken.None));

                Assert.True(await overrides.DeleteAsync(new QueryFilterAttributeModel { UserUuid = user, DeviceUuid = device }, new[] { resource }, CancellationToken.None));

                Assert.Equal(otherUser, (await overrides.LoadAllAsync(o => true, CancellationToken.None)).Single().UserUuid);
            }
        }

        [Fact]
        public async Task ConflictStates_OfOneResourceIdentifierShareOneTrail_AndDeletingOneKeepsTheOthers()
        {
            var context = new QueryFilterAttributeModel { UserUuid = Guid.NewGuid(), DeviceUuid = Guid.NewGuid(), TenantUuid = Guid.NewGuid() };
            ConflictResolutionStateModel State(string identifier) => new ConflictResolutionStateModel
            {
                UserUuid = context.UserUuid, DeviceUuid = context.DeviceUuid, TenantUuid = context.TenantUuid,
                ResourceType = ResourceType.APPS, ResourceIdentifier = identifier, ResourceUuid = Guid.NewGuid(), ActionType = "Install",
            };
            ConflictResolutionStateModel first = State("notepad"), second = State("notepad"), other = State("paint");

            using (var agent = Start())
            {
                var states = agent.GetRequiredService<DsmConflictStateProvider>();
                Assert.True(await states.CreateOrUpdateStateAsync(new[] { first, second, other }, CancellationToken.None));

                Assert.True(await states.DeleteStateAsync(new[] { second }, CancellationToken.None));

                var left = await states.GetStateAsync(context, ResourceType.APPS, CancellationToken.None);
                Assert.Equal(new[] { first.ResourceUuid, other.ResourceUuid }.OrderBy(u => u), left.Select(s => s.ResourceUuid).OrderBy(u => u));
            }
        }

        [Fact]
        public async Task ActionUpdates_SkipAnActionWithNoStoredRecord()
        {
            ActionEntity Action() => new ActionEntity { ActionType = "Install", ResourceType = ResourceType.APPS, ActionStatus = new ActionStatusEntity { Status = ActionStatus.INITIALIZED } };
            using (var agent = Start())
            {
                var actions = agent.GetRequiredService<ActionProvider>();
                var stored = Action();
                Assert.True(await actions.SaveAsync(new[] { stored }, CancellationToken.None));
                stored.ActionStatus.Status = ActionStatus.IN_PROGRESS;

                Assert.True(await actions.UpdateActionAsync(new[] { Action(), stored }, CancellationToken.None));
                Assert.Equal(ActionStatus.IN_PROGRESS, (await actions.LoadAllAsync(a => true, CancellationToken.None)).Single().ActionStatus.Status);

                stored.ActionStatus.Status = ActionStatus.PROCESSED;
                Assert.True(await actions.UpdateActionStatusAsync(new[] { Action(), stored }, CancellationToken.None));
                Assert.True(await actions.UpdateActionAndActionStatusAsync(new ActionEntity[0], new[] { new ActionStatusEntity { ActionId = -1, Status = ActionStatus.FAILED } }, CancellationToken.None));
                Assert.Equal(ActionStatus.PROCESSED, (await actions.LoadAllAsync(a => true, CancellationToken.None)).Single().ActionStatus.Status);
            }
        }

        [Fact]
        public async Task Script_SavedAgainWithoutVariables_IsSaved_AndItsOldVariablesAreGone()
        {
            var scriptUuid = Guid.NewGuid();
            using (var agent = Start())
            {
                var scripts = agent.GetRequiredService<IScriptDetailsProvider>();
                Assert.True(await scripts.SaveScriptAsync(new Script { Name = "cleanup", ScriptData = "echo", ScriptVariables = new List<ScriptVariables> { new ScriptVariables { Name = "path", Value = "C:\\temp" } } }, scriptUuid));

                Assert.True(await scripts.SaveScriptAsync(new Script { Name = "cleanup", ScriptData = "echo" }, scriptUuid));

                Assert.Empty(await agent.GetRequiredService<IScriptVariableProvider>().GetScriptVariableInfoAsync(scriptUuid.ToString()));
            }
        }

        private ServiceProvider Start() => new ServiceCollection()
            .AddLogging()
            .AddSingleton<IEnvironmentWrapper>(new CommonDataIn(commonData))
            .AddSingleton((IDeviceManagementProvider)new Unused(typeof(IDeviceManagementProvider)).GetTransparentProxy())
            .AddWin32UtilitiesCore()
            .AddProvider()
            .BuildServiceProvider();

        /// <summary>The machine's common application data folder, moved to a folder of the test's own.</summary>
        private sealed class CommonDataIn : IEnvironmentWrapper
        {
            private readonly string folder;

            public CommonDataIn(string folder) => this.folder = folder;

            public string GetFolderPath(Environment.SpecialFolder specialFolder) =>
                specialFolder == Environment.SpecialFolder.CommonApplicationData ? folder : Environment.GetFolderPath(specialFolder);
        }

        /// <summary>A dependency the helper takes but these jobs never call.</summary>
        private sealed class Unused : RealProxy
        {
            public Unused(Type type) : base(type) { }

            public override IMessage Invoke(IMessage msg) =>
                new ReturnMessage(new InvalidOperationException("not used here: " + ((IMethodCallMessage)msg).MethodName), (IMethodCallMessage)msg);
        }
    }
}
