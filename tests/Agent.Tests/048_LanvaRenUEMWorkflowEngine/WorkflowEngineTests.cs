using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Agent.Tests.DorriVel;
using LanvaRen.UEM.DesiredStateManagement.Messaging.Contracts.Enums;
using LanvaRen.UEM.Microsoft.DependencyInjection.Extensions;
using LanvaRen.UEM.WorkflowEngine;
using LanvaRen.UEM.WorkflowEngine.Entity;
using LanvaRen.UEM.WorkflowEngine.Entity.Device;
using LanvaRen.UEM.WorkflowEngine.Enums;
using LanvaRen.UEM.WorkflowEngine.EventHandler.Handlers;
using LanvaRen.UEM.WorkflowEngine.EventHandler.Messages.Steps.Schedule;
using LanvaRen.UEM.WorkflowEngine.Interfaces;
using LanvaRen.UEM.WorkflowEngine.Interfaces.DeviceState;
using LanvaRen.UEM.WorkflowEngine.Interfaces.Host;
using LanvaRen.UEM.WorkflowEngine.Repositories;
using LanvaRen.UEM.WorkflowEngine.Services;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using Newtonsoft.Json.Linq;
using Xunit;
using Task = System.Threading.Tasks.Task;

namespace Agent.Tests.WorkflowEngine
{
    public class WorkflowEngineTests
    {
        private sealed class Journal : ConcurrentQueue<string>
        {
        }

        // Records the task named in its parameters; "Broken" throws as a failing installer would,
        // "Install" waits for the installer's feedback event.
        private sealed class RecordingExecutor : IStepExecutor
        {
            private readonly Journal executed;

            public RecordingExecutor(Journal executed)
            {
                this.executed = executed;
            }

            public JObject Parameter { get; set; }

            public Task<WorkflowStepExecutionResult> ExecuteAsync(StepExecutionContext context)
            {
                var name = (string)Parameter["name"];
                executed.Enqueue(name);
                if (name == "Broken")
                {
                    throw new InvalidOperationException("installer exited with 1603");
                }

                if (name == "Install")
                {
                    return Task.FromResult(WorkflowStepExecutionResult.WaitForEvent("Installing application"));
                }

                return Task.FromResult(WorkflowStepExecutionResult.Next());
            }
        }

        // What the agent host gives the engine: scheduler, feature flags, device state, override support.
        private sealed class Host : IScheduler, IWorkflowFeatureFlagProvider, IDeviceStateProvider, IResourceDetailsProvider
        {
            public Task<bool> ScheduleAsync(IWorkflowStepScheduleMessage scheduleMessage, TimeSpan delaySpan) => Task.FromResult(true);
            public Task<bool> RemoveAsync(Guid workflowUuid, string stepName) => Task.FromResult(true);
            public Task<bool> RemoveAsync(Guid workflowUuid) => Task.FromResult(true);
            public Task<bool> IsStepScheduledAsync(Guid workGuid, string stepName) => Task.FromResult(false);
            public Task<bool> IsFeatureEnabled(string featureFlag) => Task.FromResult(false);
            public Task<JToken> GetManyDevicesAsync(IReadOnlyList<Guid> deviceUuids, DeviceContext deviceContext, params string[] segmentNames)
                => Task.FromResult(JToken.Parse("{ \"ram\": 16, \"os\": { \"version\": \"10.0.19045\" } }"));
            public Task<bool> IsWorkflowOverrideSupportedAsync(string resourceTag) => Task.FromResult(false);
            public Task<ResourceDetails> GetResourceDetailsAsync(string resourceTag, string parameter) => throw new NotSupportedException();
            public OverrideType GetOverrideType(string resourceTag) => throw new NotSupportedException();
            public string GetActionType(string resourceTag) => throw new NotSupportedException();
        }

        private static Type InMemory(string name) => typeof(IWorkflowEngine).Assembly.GetType("LanvaRen.UEM.WorkflowEngine.Repositories." + name);

        private IServiceProvider provider;

        private (IWorkflowEngine Engine, IWorkflowStatusRepository Status, Journal Executed) NewEngine()
        {
            var host = new Host();
            var services = new ServiceCollection().AddLogging().AddWorkflowEngine();
            services.AddSingleton<IScheduler>(host);
            services.AddSingleton<IWorkflowFeatureFlagProvider>(host);
            services.AddSingleton<IDeviceStateProvider>(host);
            services.AddSingleton<IResourceDetailsProvider>(host);
            // The part's own in-memory stores stand in for the agent's database.
            services.AddSingleton(typeof(IWorkflowRepository), InMemory("InMemoryWorkflowRepository"));
            services.AddSingleton(typeof(IWorkflowStatusRepository), InMemory("InMemoryWorkflowStatusRepository"));
            services.AddSingleton<IWorfklowConfigRepository, InMemoryWorkflowConfigRepository>();
            services.AddTransient<IEventPublisher, EventPublisher>();
            services.AddTransient(typeof(IWorkflowStepEventHandler<>), typeof(StepEvents<>));
            services.AddTransient(typeof(IWorkflowEventHandler<>), typeof(WorkflowEvents<>));
            services.AddTransient<IWorkflowStepEventHandler<WorkflowStepFailureEvent>, HandleWorkflowStepFailure>();
            services.AddSingleton<Journal>();
            services.AddTransient<IStepExecutor, RecordingExecutor>("Test.Record");
            provider = services.BuildServiceProvider();
            return (provider.GetRequiredService<IWorkflowEngine>(), provider.GetRequiredService<IWorkflowStatusRepository>(), provider.GetRequiredService<Journal>());
        }

        private sealed class StepEvents<T> : IWorkflowStepEventHandler<T> where T : IWorkflowStepEventMessage
        {
            public Task HandleAsync(T message) => Task.CompletedTask;
        }

        private sealed class WorkflowEvents<T> : IWorkflowEventHandler<T> where T : IWorkflowEventMessage
        {
            public Task HandleAsync(T message) => Task.CompletedTask;
        }

        private static string Record(string name, string next) =>
            $"\"{name}\": {{ \"Type\": \"Task\", \"Resource\": \"arn:test:Test.Record\", \"Parameters\": {{ \"name\": \"{name}\" }}, " +
            (next == null ? "\"End\": true }" : $"\"Next\": \"{next}\" }}");

        private static async Task<(Guid Workflow, Guid Device)> RunAsync(IWorkflowEngine engine, string startAt, params string[] states)
        {
            var workflowUuid = Guid.NewGuid();
            var deviceUuid = Guid.NewGuid();
            var definition = $"{{ \"Version\": \"2\", \"StartAt\": \"{startAt}\", \"States\": {{ {string.Join(", ", states)} }} }}";

            Assert.True(await engine.RegisterWorkflowAsync(new WorkflowRequest { WorkflowUuid = workflowUuid, WorkflowName = "w", Version = "1", Definition = definition }));
            Assert.True(await engine.StartWorkflowAsync(workflowUuid, deviceUuid));
            return (workflowUuid, deviceUuid);
        }

        [Theory]
        [InlineData("ram >= 32", new[] { "Prepare", "Report" })]
        [InlineData("ram >= 8 AND os.version >= 10.0.19041", new[] { "Prepare", "Upgrade", "Report" })]
        public async Task Registered_workflow_runs_its_steps_in_order_through_a_rule_gate(string rule, string[] expected)
        {
            var (engine, status, executed) = NewEngine();

            var (workflowUuid, deviceUuid) = await RunAsync(engine, "Prepare",
                Record("Prepare", "Check"),
                "\"Check\": { \"Type\": \"Choice\", \"Choices\": [ { \"Variable\": \"$.device_state\", \"RuleEvaluatesV2\": \"" + rule + "\", \"Next\": \"Upgrade\" } ], \"Default\": \"Report\" }",
                Record("Upgrade", "Report"),
                Record("Report", null));

            Assert.Equal(expected, executed.ToArray());
            Assert.Equal(WorkflowStatus.Completed, (await status.GetWorkflowStatusAsync(workflowUuid, deviceUuid)).Status);
        }

        [Fact]
        public async Task Failing_step_fails_the_workflow_and_stops_it()
        {
            var (engine, status, executed) = NewEngine();

            var (workflowUuid, deviceUuid) = await RunAsync(engine, "Prepare", Record("Prepare", "Broken"), Record("Broken", "Report"), Record("Report", null));

            Assert.Equal(new[] { "Prepare", "Broken" }, executed.ToArray());
            Assert.Equal(WorkflowStatus.Failed, (await status.GetWorkflowStatusAsync(workflowUuid, deviceUuid)).Status);
            var broken = (await status.GetWorkflowStepsByStatusAsync(workflowUuid, deviceUuid, WorkflowStepStatus.Failed)).Single();
            Assert.Equal(ExecutionErrorCode.Runtime, broken.ExecutionErrorCode);
            Assert.Equal("installer exited with 1603", broken.StepExecutionInfo.ExecutionLogs);
        }

        [Fact]
        public async Task Start_that_fails_before_the_workflow_is_stored_does_not_hold_it_back_later()
        {
            var (engine, status, executed) = NewEngine();
            var workflowUuid = Guid.NewGuid();
            var deviceUuid = Guid.NewGuid();

            await Assert.ThrowsAnyAsync<Exception>(() => engine.StartWorkflowAsync(workflowUuid, deviceUuid));
            var definition = "{ \"Version\": \"2\", \"StartAt\": \"Prepare\", \"States\": { " + Record("Prepare", "Report") + ", " + Record("Report", null) + " } }";
            Assert.True(await engine.RegisterWorkflowAsync(new WorkflowRequest { WorkflowUuid = workflowUuid, WorkflowName = "w", Version = "1", Definition = definition }));
            Assert.True(await engine.StartWorkflowAsync(workflowUuid, deviceUuid));

            Assert.Equal(new[] { "Prepare", "Report" }, executed.ToArray());
            Assert.Equal(WorkflowStatus.Completed, (await status.GetWorkflowStatusAsync(workflowUuid, deviceUuid)).Status);
        }

        [Fact]
        public async Task Install_failure_reported_later_fails_the_workflow_when_only_timeouts_are_retried()
        {
            var (engine, status, executed) = NewEngine();

            var (workflowUuid, deviceUuid) = await RunAsync(engine, "Install",
                "\"Install\": { \"Type\": \"Task\", \"Resource\": \"arn:test:Test.Record\", \"Parameters\": { \"name\": \"Install\" }, " +
                "\"Retry\": [ { \"ErrorEquals\": [ \"States.Timeout\" ], \"IntervalSeconds\": 60, \"MaxAttempts\": 2, \"BackoffRate\": 1 } ], \"Next\": \"Report\" }",
                Record("Report", null));
            Assert.Equal(WorkflowStatus.InProgress, (await status.GetWorkflowStatusAsync(workflowUuid, deviceUuid)).Status);

            await provider.GetRequiredService<IEventPublisher>().PublishWorkflowStepEventAsync(new WorkflowStepFailureEvent(
                "Install", workflowUuid, deviceUuid, new StepExecutionInfo { ExecutionLogs = "installer exited with 1603" }, Guid.NewGuid(), ExecutionErrorCode.TaskFailed));

            Assert.Equal(new[] { "Install" }, executed.ToArray());
            Assert.Equal(WorkflowStatus.Failed, (await status.GetWorkflowStatusAsync(workflowUuid, deviceUuid)).Status);
        }

        [Fact]
        public async Task Parallel_branch_result_whose_parent_step_cannot_be_processed_fails_its_handling()
        {
            var parallel = new WorkflowStep { StepUuid = Guid.NewGuid(), StepName = "Apps" };
            var workflow = new Workflow { WorkflowUuid = Guid.NewGuid(), Steps = new List<WorkflowStep> { parallel, new WorkflowStep { StepUuid = Guid.NewGuid(), StepName = "Install", Scope = parallel.StepUuid.ToString() } } };
            var handler = new WorkflowStepEventResultHandler(
                StandIn<IWorkflowRepository>.Of((name, args) => workflow),
                StandIn<IParallelProcessor>.Of((name, args) => throw new InvalidOperationException("step statuses cannot be read")),
                StandIn<IWorkflowFeatureFlagProvider>.Of((name, args) => true),
                StandIn<IWorkflowEngine>.Of((name, args) => true),
                null,
                StandIn<IExecutionResultProcessor>.Of((name, args) => args[0]),
                null,
                NullLogger<WorkflowStepEventResultHandler>.Instance,
                StandIn<IWorkflowStatusRepository>.Of((name, args) => null));

            await Assert.ThrowsAsync<InvalidOperationException>(() =>
                handler.HandleAsync(new WorkflowStepSuccessEvent("Install", workflow.WorkflowUuid, Guid.NewGuid(), Guid.NewGuid()), WorkflowStepExecutionResult.Next()));
        }
    }
}
