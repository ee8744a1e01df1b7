using System;
using System.Collections.Generic;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.ServiceProcess;
using System.Threading;
using System.Threading.Tasks;
using EvviNo.Hub.DeviceCommands.DI;
using EvviNo.Hub.DeviceCommands.Interfaces;
using EvviNo.Hub.DeviceCommands.Utils;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using VELVEREN.Win32.Utilities.GenericHelper;
using VELVEREN.Win32.Utilities.RebootManagement.Interfaces;
using Xunit;

namespace Agent.Tests.DeviceCommands
{
    /// <summary>
    /// The device commands of the agent service (reboot, services), dispatched as the service registers them.
    /// </summary>
    public class DeviceCommandsTests : IDisposable
    {
        private readonly RebootRecorder reboot = new RebootRecorder();

        private readonly FakeServices windowsServices = new FakeServices();

        private readonly HelperStandIn helper = new HelperStandIn();

        private readonly ServiceProvider services;

        public DeviceCommandsTests()
        {
            var collection = new ServiceCollection().AddLogging();
            collection.AddSingleton<IEvaluateReboot>(reboot);
            collection.AddSingleton((IHelper)helper.GetTransparentProxy());
            collection.AddDeviceCommandRegistrations();
            collection.AddSingleton<IServiceController>(windowsServices);
            services = collection.BuildServiceProvider();
        }

        private ICommandDispatcher Dispatcher => services.GetRequiredService<ICommandDispatcher>();

        public void Dispose() => services.Dispose();

        [Fact]
        public async Task Reboot_IsScheduledWithTheCommandsTimeout_OnlyWhenIssuedAfterTheLastBoot()
        {
            helper.BootTime = DateTime.UtcNow.AddHours(-1);

            var scheduled = await Dispatcher.ExecuteAsync(Context("urn:device:reboot", "{\"RebootTimeoutInMs\":60000,\"IsForceReboot\":false}", DateTimeOffset.UtcNow));
            var outdated = await Dispatcher.ExecuteAsync(Context("urn:device:reboot", "{}", DateTimeOffset.UtcNow.AddHours(-2)));

            Assert.Equal((CommandState.Completed, "DCMD-1301"), (scheduled.State, scheduled.StatusCode.Code));
            Assert.True(scheduled.Properties.ContainsKey("RebootId"));
            Assert.Equal((CommandState.Completed, "DCMD-1300"), (outdated.State, outdated.StatusCode.Code));
            Assert.Equal(new[] { (60, false) }, reboot.Initiated);
        }

        [Fact]
        public async Task Services_AreStarted_AndOnesAlreadyRunningAreLeftAlone()
        {
            windowsServices.Status["w32time"] = ServiceControllerStatus.Stopped;
            windowsServices.Status["spooler"] = ServiceControllerStatus.Running;

            var result = await Dispatcher.ExecuteAsync(Context("urn:device:services.start", "{\"ServiceNames\":[\"w32time\",\"spooler\"],\"Action\":\"Start\"}"));

            Assert.Equal((CommandState.Completed, "DCMD-1202"), (result.State, result.StatusCode.Code));
            Assert.Equal(ServiceControllerStatus.Running, windowsServices.Status["w32time"]);
            Assert.Equal(new[] { "start w32time" }, windowsServices.Calls);
        }

        [Fact]
        public async Task Services_ThatCannotBeStopped_MakeTheBatchPartialOrFailed()
        {
            windowsServices.Status["w32time"] = ServiceControllerStatus.Running;
            windowsServices.Status["locked"] = ServiceControllerStatus.Running;
            windowsServices.Unstoppable.Add("locked");
            var stop = "{\"ServiceNames\":[\"w32time\",\"locked\"],\"Action\":\"Stop\"}";

            var partial = await Dispatcher.ExecuteAsync(Context("urn:device:services.stop", stop));
            var failed = await Dispatcher.ExecuteAsync(Context("urn:device:services.stop", "{\"ServiceNames\":[\"locked\",\"absent\"],\"Action\":\"Stop\"}"));

            Assert.Equal((CommandState.PartiallyCompleted, "DCMD-1205"), (partial.State, partial.StatusCode.Code));
            Assert.Contains("locked", partial.StatusCode.Details);
            Assert.Equal((CommandState.Failed, "DCMD-1203"), (failed.State, failed.StatusCode.Code));
            Assert.Equal(ServiceControllerStatus.Stopped, windowsServices.Status["w32time"]);
        }

        [Fact]
        public async Task InvalidCommands_FailValidation_AndUnknownOnesFindNoHandler()
        {
            await Assert.ThrowsAsync<ValidationFailedException>(() =>
                Dispatcher.ExecuteAsync(Context("urn:device:services.start", "{\"ServiceNames\":[],\"Action\":\"Start\"}")));
            await Assert.ThrowsAsync<ValidationFailedException>(() =>
                Dispatcher.ExecuteAsync(Context("urn:device:services.start", "{\"ServiceNames\":[\"w32time\"],\"Action\":9}")));

            var unknown = await Dispatcher.ExecuteAsync(Context("urn:device:wipe", "{}"));

            Assert.Equal((CommandState.Failed, "DCMD-1101"), (unknown.State, unknown.StatusCode.Code));
            Assert.Empty(windowsServices.Calls);
        }

        private static CommandContext Context(string identifier, string data, DateTimeOffset? issuedAt = null) => new CommandContext
        {
            CommandId = Guid.NewGuid(),
            CommandIdentifierString = identifier,
            Name = identifier,
            Data = JObject.Parse(data),
            IssuedAt = issuedAt ?? DateTimeOffset.UtcNow,
        };

        /// <summary>
        /// The agent's helper for the one thing the reboot command asks it: the system's boot time (UTC).
        /// </summary>
        private sealed class HelperStandIn : RealProxy
        {
            public HelperStandIn()
                : base(typeof(IHelper))
            {
            }

            public DateTime BootTime { get; set; }

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                if (call.MethodName != nameof(IHelper.GetBootTime))
                {
                    return new ReturnMessage(new NotSupportedException(call.MethodName), call);
                }

                return new ReturnMessage(BootTime, null, 0, call.LogicalCallContext, call);
            }
        }

        private sealed class RebootRecorder : IEvaluateReboot
        {
            public List<(int, bool)> Initiated { get; } = new List<(int, bool)>();

            public Task InitiateRebootAsync(int timeout, bool isForcedReboot = false)
            {
                Initiated.Add((timeout, isForcedReboot));
                return Task.CompletedTask;
            }

            public Task EvaluateAsync() => throw new NotSupportedException();

            public Task DeleteRebootSettingsAsync() => throw new NotSupportedException();

            public Task EvaluateAndScheduleRebootsAsync() => throw new NotSupportedException();
        }

        /// <summary>
        /// Windows services by name; an unknown name fails as the service control manager does.
        /// </summary>
        private sealed class FakeServices : IServiceController
        {
            public Dictionary<string, ServiceControllerStatus> Status { get; } = new Dictionary<string, ServiceControllerStatus>();

            public HashSet<string> Unstoppable { get; } = new HashSet<string>();

            public List<string> Calls { get; } = new List<string>();

            public ServiceControllerStatus GetStatus(string serviceName) =>
                Status.TryGetValue(serviceName, out var status) ? status : throw new InvalidOperationException(serviceName + " was not found.");

            public bool CanStop(string serviceName) => !Unstoppable.Contains(serviceName);

            public bool CanPauseAndContinue(string serviceName) => true;

            public void Start(string serviceName) => Set(serviceName, "start", ServiceControllerStatus.Running);

            public void Stop(string serviceName) => Set(serviceName, "stop", ServiceControllerStatus.Stopped);

            public void Pause(string serviceName) => Set(serviceName, "pause", ServiceControllerStatus.Paused);

            public void Resume(string serviceName) => Set(serviceName, "resume", ServiceControllerStatus.Running);

            public Task WaitForStatusAsync(string serviceName, ServiceControllerStatus desiredStatus, TimeSpan timeout, CancellationToken cancellationToken) =>
                GetStatus(serviceName) == desiredStatus ? Task.CompletedTask : throw new System.TimeoutException();

            private void Set(string serviceName, string verb, ServiceControllerStatus status)
            {
                GetStatus(serviceName);
                Calls.Add(verb + " " + serviceName);
                Status[serviceName] = status;
            }
        }
    }
}
