using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;
using Agent.Tests.DorriVel;
using Core.Provider.Scripts;
using EvviNo.Hub.DeviceManagementResources.DeviceLogs;
using EvviNo.Hub.DeviceManagementResources.Scripts.ScriptExecutor;
using EvviNo.Hub.HubApi.Apps;
using EvviNo.Hub.Win32Agent.Workflow.ApplicationProvider;
using EvviNo.Hub.Win32Agent.Workflow.Entities;
using EvviNo.Hub.Win32Agent.Workflow.EventHandlers.Application;
using EvviNo.Hub.Win32Agent.Workflow.EventHandlers.DomainJoin;
using EvviNo.Hub.Win32Agent.Workflow.ProfileProvider;
using EvviNo.Hub.Win32Agent.Workflow.ScriptExecutionProvider;
using EvviNo.Hub.Win32Agent.Workflow.StepExecutors;
using EvviNo.Hub.Win32Agent.Workflow.StepLogs;
using LanvaRen.UEM.WorkflowEngine;
using LanvaRen.UEM.WorkflowEngine.Enums;
using LanvaRen.UEM.WorkflowEngine.Extensions;
using LanvaRen.UEM.WorkflowEngine.Interfaces;
using LanvaRen.UEM.WorkflowEngine.Models;
using Microsoft.Extensions.Logging.Abstractions;
using VELVEREN.Win32.Utilities.FeatureHelper;
using VELVEREN.Win32.Utilities.OfflineDomainJoin;
using Xunit;
using Core.Business;

namespace Agent.Tests.Win32AgentWorkflow
{
    /// <summary>
    /// The events from the Hub's cache that move tracked workflow steps on: an app's deployment status
    /// and the offline domain join's state; and what a step's run leaves for the status report: a script
    /// step's failure code and the step logs sent with the workflow statuses.
    /// </summary>
    public class WorkflowEventHandlerTests
    {
        [Fact]
        public async Task Tracked_install_step_moves_on_when_the_app_status_names_its_product_code_in_upper_case()
        {
            var tracking = new ApplicationTrackingManager(NullLogger<ApplicationTrackingManager>.Instance);
            var installs = new Handled<ApplicationSchedule>();
            var plugin = new ApplicationSubscriberPlugin(tracking, new Handled<RemoveApplicationSchedule>(), installs,
                StandIn<IFeatureHelper>.Of(NotUsed), NullLogger<ApplicationSubscriberPlugin>.Instance, StandIn<IApplicationInProgressEventHandler>.Of(NotUsed), null);
            var productCode = Guid.NewGuid().ToString("B").ToUpperInvariant();
            tracking.AddForTracking(new ApplicationSchedule(Guid.NewGuid(), Guid.NewGuid(), "Install", productCode, Guid.NewGuid(), "1.0", "package", false, null));

            await plugin.HandleExAppStatusAsync("message", "cache", "data", "hash", new ExAppStatus
            {
                ExecutionState = ExExecutionState.End,
                ProductCode = productCode,
                DeploymentStatus = new DeploymentStatus { DeploymentState = DeploymentStateType.DeploymentSucceeded },
            });

            Assert.Equal(new[] { "Install" }, installs.ToArray());
        }

        [Theory]
        [InlineData(DomainJoinStatus.CompletedPendingReboot, "WorkflowStepSuccessEvent")]
        [InlineData(DomainJoinStatus.JoinCancelled, "WorkflowStepFailedEvent")]
        public async Task Domain_join_result_is_published_once_for_each_tracked_step(DomainJoinStatus status, string published)
        {
            var tracking = new OfflineDomainJoinTrackingManager(NullLogger<OfflineDomainJoinTrackingManager>.Instance);
            var publisher = new Publisher();
            var handler = new DomainJoinedEventHandler(NullLogger<DomainJoinedEventHandler>.Instance, tracking, publisher,
                StandIn<IAsyncDelayer>.Of(NotUsed), StandIn<IAgentSettingBusiness>.Of(NotUsed));
            tracking.AddForTracking(new WorkflowFeedbackEntity { WorkflowUuid = Guid.NewGuid(), StepName = "Join" });

            await handler.HandleAsync("message", "HubConfigurations", "DomainJoined", "hash", status);
            await handler.HandleAsync("message", "HubConfigurations", "DomainJoined", "hash", status);

            Assert.Equal(new[] { published }, publisher.ToArray());
            Assert.Empty(tracking.GetallTrackedSteps());
        }

        [Fact]
        public async Task Script_step_whose_workflow_map_cannot_be_saved_fails_with_the_map_save_code()
        {
            var processor = new ScriptProcessor(StandIn<IScriptExecutor>.Of(NotUsed),
                StandIn<IScriptWorkflowMapProvider>.Of((name, args) => false), NullLogger<ScriptProcessor>.Instance);
            var step = new ExecuteScript(processor, NullLogger<ExecuteScript>.Instance) { Parameter = new ScriptExecutorParameters { ScriptUuid = Guid.NewGuid() } };

            var result = await step.ExecuteAsync(new StepExecutionContext(Guid.NewGuid(), Guid.NewGuid(), Guid.NewGuid(), "Script", null, Guid.NewGuid(), 60));

            Assert.Equal(WorkflowStepStatus.Failed, result.Status);
            Assert.Equal(WorkflowStepStatusCode.Script_Workflow_Map_Save_Failed.GetValue(), result.StepExecutionInfo.StatusInfo.Code);
        }

        [Fact]
        public async Task Step_logs_report_a_failed_send_when_a_later_workflow_sends_its_logs()
        {
            var sends = new Queue<bool>(new[] { false, true, false, true });
            var handler = new WorkflowStepLogHandler(
                StandIn<IWorkflowStepLogRepository>.Of((name, args) => new List<WorkflowStepLogModel>()),
                StandIn<ISendDeviceLogs>.Of((name, args) => sends.Dequeue()),
                NullLogger<WorkflowStepLogHandler>.Instance);
            var run = new StatusInfo { ExecutionId = Guid.NewGuid() };

            Assert.False(await handler.SendWorkflowStepLogAsync(new[]
            {
                new WorkflowStatusReportingModel { Steps = new List<WorkflowStepStatusReportingModel> { new WorkflowStepStatusReportingModel { StatusInfo = run } } },
                new WorkflowStatusReportingModel { Steps = new List<WorkflowStepStatusReportingModel> { new WorkflowStepStatusReportingModel { StatusInfo = run } } },
            }));
            Assert.False(await handler.SendWorkflowStepLogAsync(new[]
            {
                new EvviNo.Hub.Win32Agent.Workflow.Entities.WorkflowStatus { Steps = new List<EvviNo.Hub.Win32Agent.Workflow.Entities.WorkflowStep> { new EvviNo.Hub.Win32Agent.Workflow.Entities.WorkflowStep { StatusInfo = run } } },
                new EvviNo.Hub.Win32Agent.Workflow.Entities.WorkflowStatus { Steps = new List<EvviNo.Hub.Win32Agent.Workflow.Entities.WorkflowStep> { new EvviNo.Hub.Win32Agent.Workflow.Entities.WorkflowStep { StatusInfo = run } } },
            }));
            Assert.Empty(sends);
        }

        private sealed class Handled<T> : ConcurrentQueue<string>, IWorkflowStepScheduleHandler<T> where T : BaseApplicationSchedule
        {
            public Task<WorkflowStepExecutionResult> HandleAsync(T message)
            {
                Enqueue(message.StepName);
                return Task.FromResult(WorkflowStepExecutionResult.Next());
            }
        }

        private sealed class Publisher : ConcurrentQueue<string>, IWorkflowMessagePublisher
        {
            public Task PublishWorkflowStepMessageAsync<T>(T message) where T : IWorkflowStepEventMessage
            {
                Enqueue(typeof(T).Name);
                return Task.CompletedTask;
            }

            public Task PublishSyncMessageForWorkflowStepAsync(Guid correlationId) => throw new InvalidOperationException("not used here");
        }

        /// <summary>Answers a dependency the handler takes but these events never call.</summary>
        private static readonly Func<string, object[], object> NotUsed = (name, args) => throw new InvalidOperationException("not used here: " + name);
    }
}
