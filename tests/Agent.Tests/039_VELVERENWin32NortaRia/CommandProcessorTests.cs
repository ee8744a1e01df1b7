using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.ServiceProcess;
using System.Threading;
using System.Threading.Tasks;
using EvviNo.Hub.Device.Management.WinMock.Extensions;
using EvviNo.Hub.DeviceCommands.Interfaces;
using EvviNo.Hub.Win32Agent.AppXBusiness.DI;
using EvviNo.Hub.Win32Agent.DI;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Win32;
using Newtonsoft.Json;
using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.Agent.Entity.Ipc;
using VELVEREN.Win32.Agent.Entity.Profiles;
using VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions;
using VELVEREN.Win32.NortaRia;
using VELVEREN.Win32.NortaRia.CommandHandlers;
using VELVEREN.Win32.NortaRia.Profiles.Handlers;
using VELVEREN.Win32.Utilities;
using VELVEREN.Win32.Utilities.Platforms.Windows.Environment;
using Xunit;

namespace Agent.Tests.NortaRia
{
    /// <summary>
    /// The command processor (AWProcessCommands) as its Main joins it: server commands and profiles reach their
    /// handlers by the names the server sends, and the runner works through the queue.
    /// </summary>
    public class CommandProcessorTests : IDisposable
    {
        private readonly FakeServices windowsServices = new FakeServices();

        private readonly QueueStandIn queue = new QueueStandIn();

        private readonly IpcRecorder ipc = new IpcRecorder();

        private readonly string commonData = Path.Combine(Path.GetTempPath(), "nortaria_" + Guid.NewGuid().ToString("N"));

        private readonly ServiceProvider services;

        // The runner makes the agent's proxy the process-wide default: other tests in this process get theirs back.
        private readonly System.Net.IWebProxy processProxy = System.Net.WebRequest.DefaultWebProxy;

        public CommandProcessorTests()
        {
            var collection = new ServiceCollection().AddLogging();
            collection.AddSingleton<IEnvironmentWrapper>(new CommonDataIn(commonData));
            collection.AddProvider().AddWin32UtilitiesMinimum().AddDeviceManagement().AddDiagnosticBusiness().AddCommandProcessorServicesToCollection();
            collection.AddSingleton<IServiceController>(windowsServices);
            collection.AddSingleton<INortaRiaRequestHandler>(queue);
            collection.AddSingleton((IIpcHelper)ipc.GetTransparentProxy());
            collection.AddSingleton<INortaRiaRunnerHelper, NortaRiaRunnerHelper>();
            collection.AddSingleton<INortaRia, NortaRiaRunner>();
            services = collection.BuildServiceProvider();
            queue.Factory = services.GetRequiredService<ICommandHandlerFactory>();
        }

        public void Dispose()
        {
            System.Net.WebRequest.DefaultWebProxy = processProxy;
            services.Dispose();
            if (Directory.Exists(commonData))
            {
                Directory.Delete(commonData, true);
            }
        }

        [Fact]
        public async Task GenericCommand_ReachesItsHandlerByItsType_AndRunsTheDeviceCommand()
        {
            windowsServices.Status["w32time"] = ServiceControllerStatus.Stopped;
            var handler = services.GetRequiredService<ICommandHandlerFactory>().CreateObject(DeviceQueueCommandType.ExecuteGenericCommand);

            var result = await handler.ProcessCommandAsync(GenericCommand("urn:device:services.start", "{\"ServiceNames\":[\"w32time\"],\"Action\":\"Start\"}"));

            Assert.IsType<ExecuteGenericCommandHandler>(handler);
            Assert.Equal(ExecutionStatus.Success, result.ExecutionStatus);
            Assert.Equal(new[] { "start w32time" }, windowsServices.Calls);
        }

        [Fact]
        public void Profile_ReachesItsHandlerByTheProfileType()
        {
            var factory = services.GetRequiredService<IProfileHandlerFactory>();

            Assert.IsType<AwServiceLockDownProfileHandler>(factory.CreateObject(new Characteristic { Type = "com.lanvaren.winrt.awservicelockdown" }));
            Assert.Null(factory.CreateObject(new Characteristic { Type = "com.lanvaren.winrt.unknown" }));
        }

        [Fact]
        public async Task Runner_ProcessesTheQueuedCommand_ThenHandsBaselineSyncToTheSystemProcess()
        {
            using (var key = Registry.LocalMachine.CreateSubKey("SOFTWARE\\LANVAREN"))
            {
                key.SetValue("awsecureV2", "1");
            }

            windowsServices.Status["spooler"] = ServiceControllerStatus.Stopped;
            queue.Commands.Enqueue(GenericCommand("urn:device:services.start", "{\"ServiceNames\":[\"spooler\"],\"Action\":\"Start\"}"));

            int exitCode = await services.GetRequiredService<INortaRia>().ExecuteAsync(new NortaRiaContext());

            Assert.Equal(0, exitCode);
            Assert.Equal(ExecutionStatus.Success, Assert.Single(queue.Results));
            Assert.Equal(ServiceControllerStatus.Running, windowsServices.Status["spooler"]);
            Assert.Equal(IpcTypes.DelegateBaselineToSystemProcess | IpcTypes.BaselineSyncRepeat | IpcTypes.ContinueOnError, Assert.Single(ipc.Sent));
        }

        [Fact]
        public async Task Runner_LeavesTheQueueAlone_WhenTheAgentIsNotInstalled()
        {
            using (var key = Registry.LocalMachine.CreateSubKey("SOFTWARE\\LANVAREN"))
            {
                key.DeleteValue("awsecureV2", false);
            }

            windowsServices.Status["spooler"] = ServiceControllerStatus.Stopped;
            queue.Commands.Enqueue(GenericCommand("urn:device:services.start", "{\"ServiceNames\":[\"spooler\"],\"Action\":\"Start\"}"));

            int exitCode = await services.GetRequiredService<INortaRia>().ExecuteAsync(new NortaRiaContext());

            Assert.Equal(0, exitCode);
            Assert.Single(queue.Commands);
            Assert.Empty(ipc.Sent);
        }

        [Fact]
        public async Task MainsServices_GiveTheRequestHandlerThatFetchesTheQueue()
        {
            var collection = new ServiceCollection().AddLogging();
            VELVEREN.Win32.NortaRia.Program.RegisterServices(collection, new EvviNo.Hub.Sdk.ClientPlatform.MicrosoftPluginResolver.PluginResolver());

            var provider = collection.BuildServiceProvider();
            Assert.IsType<RequestHandler>(provider.GetRequiredService<INortaRiaRequestHandler>());
            await provider.DisposeAsync();
        }

        [Fact]
        public async Task UnknownCommands_FallToTheUnknownHandler_AndUnregisteredGenericCommandsFail()
        {
            var factory = services.GetRequiredService<ICommandHandlerFactory>();

            var generic = await factory.CreateObject(DeviceQueueCommandType.ExecuteGenericCommand).ProcessCommandAsync(GenericCommand("urn:device:none", "{}"));

            Assert.IsType<UnknownCommandHandler>(factory.CreateObject(DeviceQueueCommandType.ScreenCapture));
            Assert.Equal(ExecutionStatus.Failure, generic.ExecutionStatus);
            Assert.Empty(windowsServices.Calls);
        }

        private static ProcessCommandEntity GenericCommand(string identifier, string data) => new ProcessCommandEntity
        {
            CommandType = DeviceQueueCommandType.ExecuteGenericCommand,
            CommandUdid = Guid.NewGuid().ToString(),
            CommandPayload = new System.Xml.Linq.XElement("cmd", new System.Xml.Linq.XElement("type", 183), new System.Xml.Linq.XElement("parms", JsonConvert.SerializeObject(new
            {
                CommandId = Guid.NewGuid(),
                CommandIdentifierString = identifier,
                Name = identifier,
                IssuedAt = DateTimeOffset.UtcNow,
                Data = JsonConvert.DeserializeObject(data)
            }))).ToString()
        };

        /// <summary>The server's command queue: hands out the queued commands, each run through the command handler factory.</summary>
        private sealed class QueueStandIn : INortaRiaRequestHandler
        {
            public Queue<ProcessCommandEntity> Commands { get; } = new Queue<ProcessCommandEntity>();

            public List<ExecutionStatus> Results { get; } = new List<ExecutionStatus>();

            public ICommandHandlerFactory Factory { get; set; }

            public async Task<bool> ProcessRequestAsync(bool onlyAllowUnenroll)
            {
                while (Commands.Count > 0)
                {
                    var command = Commands.Dequeue();
                    Results.Add((await Factory.CreateObject(command.CommandType).ProcessCommandAsync(command)).ExecutionStatus);
                }

                return true;
            }
        }

        private sealed class IpcRecorder : RealProxy
        {
            public IpcRecorder()
                : base(typeof(IIpcHelper))
            {
            }

            public List<IpcTypes> Sent { get; } = new List<IpcTypes>();

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                if (call.MethodName != nameof(IIpcHelper.DelegateToSystemProcessIpcAsync))
                {
                    return new ReturnMessage(new NotSupportedException(call.MethodName), call);
                }

                Sent.Add(((IpcEntity)call.Args[0]).IpcTypes);
                return new ReturnMessage(Task.FromResult(new IpcResponse()), null, 0, call.LogicalCallContext, call);
            }
        }

        /// <summary>The machine's common application data folder (where the agent keeps its database), moved to a folder of the test's own.</summary>
        private sealed class CommonDataIn : IEnvironmentWrapper
        {
            private readonly string folder;

            public CommonDataIn(string folder) => this.folder = folder;

            public string GetFolderPath(Environment.SpecialFolder specialFolder) =>
                specialFolder == Environment.SpecialFolder.CommonApplicationData ? folder : Environment.GetFolderPath(specialFolder);
        }

        private sealed class FakeServices : IServiceController
        {
            public Dictionary<string, ServiceControllerStatus> Status { get; } = new Dictionary<string, ServiceControllerStatus>();

            public List<string> Calls { get; } = new List<string>();

            public ServiceControllerStatus GetStatus(string serviceName) =>
                Status.TryGetValue(serviceName, out var status) ? status : throw new InvalidOperationException(serviceName + " was not found.");

            public bool CanStop(string serviceName) => true;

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
