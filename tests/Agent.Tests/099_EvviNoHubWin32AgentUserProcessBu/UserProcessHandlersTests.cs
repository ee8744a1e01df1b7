using System;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Threading.Tasks;
using EvviNo.Hub.Sdk.ClientPlatform.MicrosoftPluginResolver;
using EvviNo.Hub.Win32Agent.DI;
using EvviNo.Hub.Win32Agent.UserProcess.Business;
using EvviNo.Hub.Win32Agent.UserProcess.Business.Handlers;
using EvviNo.Hub.Win32Agent.UserProcess.Business.Handlers.HandlerFactory;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.Win32;
using Newtonsoft.Json;
using VELVEREN.Win32.Agent.Entity.Ipc;
using VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions;
using VELVEREN.Win32.Utilities;
using VELVEREN.Win32.Utilities.Bitsadmin;
using VELVEREN.Win32.Utilities.Pipes;
using Xunit;

namespace Agent.Tests.UserProcess
{
    /// <summary>
    /// The user-session IPC handlers as the tray program registers them, found through the handler
    /// factory by IPC type, with requests as they arrive over the pipe (JSON text).
    /// </summary>
    public class UserProcessHandlersTests : IDisposable
    {
        private const string TestKey = @"Software\AgentTests\UserProcess";
        private readonly ServiceProvider provider;
        private readonly IResolveIpcHandler factory;

        public UserProcessHandlersTests()
        {
            var services = new ServiceCollection();
            services.AddLogging();
            services.AddUserProcessServicesToCollection();
            provider = services.BuildServiceProvider();
            factory = provider.GetRequiredService<IResolveIpcHandler>();
        }

        public void Dispose()
        {
            Registry.CurrentUser.DeleteSubKeyTree(TestKey, false);
            provider.Dispose();
        }

        private static IpcEntity Request(IpcTypes type, object body) =>
            new IpcEntity { IpcTypes = type, RequestObject = JsonConvert.SerializeObject(body) };

        [Fact]
        public void RegistryRequestsWriteReadAndDeleteTheUsersValue()
        {
            var handler = factory.GetHandler(IpcTypes.RegistryOperation);
            var value = new IpcRegistryObject { SubkeyGeneral = TestKey, Key = "Name", Value = "v1", Type = RegistryValueKind.String };

            value.OperationType = IpcRegistryOperationType.Update;
            Assert.Equal("Success", handler.ProcessRequest(Request(IpcTypes.RegistryOperation, value)).Response);
            value.OperationType = IpcRegistryOperationType.Read;
            Assert.Equal("v1", handler.ProcessRequest(Request(IpcTypes.RegistryOperation, value)).Response);
            value.OperationType = IpcRegistryOperationType.Delete;
            Assert.Equal(true, handler.ProcessRequest(Request(IpcTypes.RegistryOperation, value)).Response);
            Assert.Equal(false, handler.ProcessRequest(Request(IpcTypes.RegistryOperation, value)).Response);
        }

        [Fact]
        public void UserOperationExpandsAPathInTheUsersEnvironment()
        {
            var handler = factory.GetHandler(IpcTypes.CustomObject);
            var request = new IpcCustomObject { CustomObjectDetails = new[] { "ExpandedPath", "%HOME%/logs" } };

            var response = handler.ProcessRequest(Request(IpcTypes.CustomObject, request));

            Assert.Equal(Environment.GetEnvironmentVariable("HOME") + "/logs", response.Response);
            Assert.True(handler.ProcessRequest(Request(IpcTypes.CustomObject, new IpcCustomObject { CustomObjectDetails = new[] { "Nothing" } })).IsFailed);
        }

        [Fact]
        public async Task LaunchedProcessReportsPassWithItsOutputAndFailureOnExitCode()
        {
            var handler = factory.GetAsyncHandler(IpcTypes.AgentUI);

            var ok = await handler.ProcessRequestAsync(Request(IpcTypes.AgentUI, new IpcLaunchProcessAndMonitorOutputObject { PathToExe = "echo", Arguments = "hello" }));
            var failed = await handler.ProcessRequestAsync(Request(IpcTypes.AgentUI, new IpcLaunchProcessAndMonitorOutputObject { PathToExe = "false" }));

            var okResult = JsonConvert.DeserializeObject<ExecutionResult>(ok.Response.ToString());
            Assert.Equal(ExecutionStatus.Pass, okResult.ExecutionStatus);
            Assert.Contains("hello", okResult.Logs);
            Assert.Equal(ExecutionStatus.Failure, JsonConvert.DeserializeObject<ExecutionResult>(failed.Response.ToString()).ExecutionStatus);
        }

        [Fact]
        public void InetProxyRequestsOfTheServiceAreAnsweredPerProxyUsageFromTheUsersSettings()
        {
            const string settings = @"Software\Microsoft\Windows\CurrentVersion\Internet Settings";
            var services = new ServiceCollection();
            services.AddLogging();
            // The tray runs in the signed-in user's session (as root, Mono counts the process as the system).
            services.AddSingleton((IDllImports)new UserSession().GetTransparentProxy());
            JalsaTro.Program.RegisterServices(services, new PluginResolver(typeof(JalsaTro.Program).Assembly));
            using (var tray = services.BuildServiceProvider())
            using (var key = Registry.CurrentUser.CreateSubKey(settings))
            {
                key.SetValue("ProxyEnable", 1, RegistryValueKind.DWord);
                key.SetValue("ProxyServer", "proxy:8080");
                key.SetValue("AutoConfigURL", "http://wpad/proxy.pac");
                key.SetValue("ProxyOverride", "localhost;*.corp");
                key.CreateSubKey("Connections").SetValue("DefaultConnectionSettings", new byte[] { 0x46, 0, 0, 0, 0, 0, 0, 0, 0x0F }, RegistryValueKind.Binary);
                var service = new InetProxyConfigHandler((IIpcHelper)new Pipe(tray.GetRequiredService<IResolveIpcHandler>()).GetTransparentProxy(), null, null, NullLogger<InetProxyConfigHandler>.Instance);

                Assert.True(service.GetAutoDetectProxy());
                Assert.Equal("http://wpad/proxy.pac", service.GetAutoScriptProxy());
                Assert.Equal("proxy:8080", service.GetManualProxy());
                Assert.Equal(new[] { "localhost", "*.corp" }, service.GetProxyBypass());
            }

            Registry.CurrentUser.DeleteSubKeyTree(settings, false);
        }

        /// <summary>The service's request and the tray's answer cross the pipe as JSON; the tray picks the handler as its user task handler does.</summary>
        private sealed class Pipe : RealProxy
        {
            private readonly IResolveIpcHandler tray;

            public Pipe(IResolveIpcHandler tray) : base(typeof(IIpcHelper)) => this.tray = tray;

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                var request = JsonConvert.DeserializeObject<IpcEntity>(JsonConvert.SerializeObject(call.Args[0]));
                var response = tray.GetAsyncHandler(request.IpcTypes)?.ProcessRequestAsync(request).Result ?? tray.GetHandler(request.IpcTypes).ProcessRequest(request);
                return new ReturnMessage(JsonConvert.DeserializeObject<IpcResponse>(JsonConvert.SerializeObject(response)), null, 0, call.LogicalCallContext, call);
            }
        }

        private sealed class UserSession : RealProxy
        {
            public UserSession() : base(typeof(IDllImports))
            {
            }

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                Assert.Equal("get_" + nameof(IDllImports.IsSystemContext), call.MethodName);
                return new ReturnMessage(false, null, 0, call.LogicalCallContext, call);
            }
        }

        [Fact]
        public async Task BadgeCountShowsTheHubDotOnlyAboveZero()
        {
            var icon = new RecordingIcon();
            var handler = new UserTaskHandler(factory, new PipeServerFactory(provider), null, icon, NullLogger<UserTaskHandler>.Instance);

            await handler.HandleHubDotDataAsync("1", "HubConfigurations", "BadgeCount", "h", 3);
            Assert.True(icon.Shown);
            await handler.HandleHubDotDataAsync("2", "HubConfigurations", "BadgeCount", "h", 0);
            Assert.False(icon.Shown);
        }

        private sealed class RecordingIcon : IProcessIcon
        {
            public bool Shown { get; private set; }

            public void DisplayIcon(bool displayDot) => Shown = displayDot;

            public bool ShowBalloonTip(string notificationTimeOut, string tipTitle, string tipText, ToolTipIcon toolTipIcon = ToolTipIcon.None) => true;

            public void Dispose()
            {
            }
        }
    }
}
