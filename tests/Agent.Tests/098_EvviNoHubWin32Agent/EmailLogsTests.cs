using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Core.Business;
using Core.Model;
using EvviNo.Hub.Common;
using EvviNo.Hub.Device.Management.WinMock.Extensions;
using EvviNo.Hub.Sdk.ClientPlatform.Api;
using EvviNo.Hub.Win32Agent.AppXBusiness.DI;
using EvviNo.Hub.Win32Agent.Business.HubHandlers;
using EvviNo.Hub.Win32Agent.Common.Rest;
using EvviNo.Hub.Win32Agent.DI;
using Microsoft.Extensions.DependencyInjection;
using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.Agent.Entity.DeviceSensors;
using VELVEREN.Win32.Agent.Entity.Ipc;
using VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions;
using VELVEREN.Win32.Unified.Handlers;
using VELVEREN.Win32.Unified.Rest;
using VELVEREN.Win32.Utilities;
using VELVEREN.Win32.Utilities.DI;
using VELVEREN.Win32.Utilities.GenericHelper;
using VELVEREN.Win32.Utilities.Powershell;
using Xunit;
using ExecutionContext = VELVEREN.Win32.Agent.Entity.DeviceSensors.ExecutionContext;

namespace Agent.Tests.Win32Agent
{
    /// <summary>
    /// The Hub app's log jobs (LORDADEX.Hub.EmailLogs, LORDADEX.Hub.SendHubLogs) as the service's message handlers take
    /// them, with the settings the agent ships beside itself (Diagnostics.xml, Events/LogCollection/logConfig.xml: the
    /// build puts them in the test's folder) and the agent's logs under %ProgramData%.
    /// </summary>
    public class EmailLogsTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "email-logs-" + Guid.NewGuid().ToString("N"));
        private readonly string programData = Environment.GetEnvironmentVariable("ProgramData");

        public EmailLogsTests()
        {
            Directory.CreateDirectory(Path.Combine(folder, "LanvaRen", "UnifiedAgent", "Logs"));
            File.WriteAllText(Path.Combine(folder, "LanvaRen", "UnifiedAgent", "Logs", "Agent-1.log"), "agent log");
            Environment.SetEnvironmentVariable("ProgramData", folder);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("ProgramData", programData);
            Directory.Delete(folder, true);
        }

        private static IServiceCollection Services() => new ServiceCollection()
            .AddLogging()
            .AddWin32UtilitiesCore()
            .AddDeviceManagement()
            .AddSingleton(StandIn<IHelper>.Of((name, args) => name == "get_AgentBinaryPath" ? AppDomain.CurrentDomain.BaseDirectory
                : name == "GetServerName" ? "server.test" : name == "IsEnrolledConsoleServerCompatibleAsync" ? Task.FromResult(false) : (object)false))
            .AddSingleton(StandIn<IAgentSettingBusiness>.Of((name, args) => Task.FromResult(new AgentSettingModel { Value = Equals(args.FirstOrDefault(), "GroupId") ? "GROUP1" : "help@support.test" })))
            .AddSingleton(StandIn<IUnifiedHandler>.Of((name, args) => name.EndsWith("Async") ? Task.FromResult("UDID-1") : null))
            .AddSingleton(StandIn<IIpcHelper>.Of((name, args) => Task.FromResult<IpcResponse>(null)))
            .AddDiagnosticBusiness()
            .AddWin32AgentMessageHandlerDependencies();

        [Fact]
        public async Task SendHubLogs_UploadsAZipOfTheAgentsLogs()
        {
            var uploads = new List<(string Uri, string[] Entries)>();
            var server = StandIn<IUemSecureRestClient>.Of((name, args) =>
            {
                using (var zip = ZipFile.OpenRead(((IEnumerable<string>)args[1]).Single()))
                {
                    uploads.Add(((string)args[0], zip.Entries.Select(e => e.FullName.Replace('\\', '/')).ToArray()));
                }

                return Task.FromResult(new HttpResponseMessage(HttpStatusCode.OK));
            });

            // The log helper and its log processors as the service registers them.
            using (var provider = Services().AddWin32AgentPluginDependencies().AddCommandProcessorServicesToTaskServiceCollection().AddSingleton(server).BuildServiceProvider())
            {
                ServiceProviderHandle.ServiceProvider = provider;
                var handler = provider.GetRequiredService<IHubMessageHandlerFactory>().GetHandler("LORDADEX.Hub.SendHubLogs");
                await handler.HandleMessageAsync(new HubMessage { Name = "LORDADEX.Hub.SendHubLogs" });
            }

            var upload = Assert.Single(uploads);
            Assert.StartsWith("https://server.test/deviceservices/Logging.aspx?UDID=UDID-1", upload.Uri);
            Assert.Contains(upload.Entries, e => e.EndsWith("/HubLogs/Agent-1.log"));
        }

        [Fact]
        public async Task EmailLogs_ZipsTheHubLogs_AndOpensAMailToSupportWithThem()
        {
            var powershell = new PowershellRecorder();
            var services = Services().AddSingleton<IPowershellExecutionHelper>(powershell);

            using (var provider = services.BuildServiceProvider())
            {
                var handler = provider.GetRequiredService<IHubMessageHandlerFactory>().GetHandler("LORDADEX.Hub.EmailLogs");
                await handler.HandleMessageAsync(new HubMessage { Name = "LORDADEX.Hub.EmailLogs" });
            }

            var mail = Assert.Single(powershell.Commands, c => c.StartsWith("Start-Process 'mailto:"));
            Assert.StartsWith("Start-Process 'mailto:help@support.test?subject=Logs%20for%20%20server.test%2C%20GROUP1%2C%20UDID-1&body=Logs%20for%20%20server.test%2C%20GROUP1%2C%20UDID-1", mail);
            var explorer = Assert.Single(powershell.Commands, c => c.StartsWith("Start-Process 'explorer.exe'"));
            var zip = Regex.Match(explorer, "/select,\"(.*)\"").Groups[1].Value;
            Assert.EndsWith(".zip", zip);
            using (var archive = ZipFile.OpenRead(zip))
            {
                Assert.Contains(archive.Entries, e => e.FullName.Replace('\\', '/') == "HubLogs/Agent-1.log");
            }

            Directory.Delete(Path.GetDirectoryName(zip), true);
        }

        private sealed class PowershellRecorder : IPowershellExecutionHelper
        {
            public List<string> Commands { get; } = new List<string>();

            public Task<PowershellExecutionResponse> ExecutePowershellCommandAsync(string command, int timeout = 300, ExecutionArchitecture executionArchitecture = ExecutionArchitecture.AnyArchitecture, ExecutionContext executionContext = ExecutionContext.User, bool isUserInteractive = false, bool isCommandEncoded = false, PowershellCommandData commandData = null)
            {
                lock (Commands)
                {
                    Commands.Add(command);
                }

                return Task.FromResult(new PowershellExecutionResponse { ExecutionStatus = ExecutionStatus.COMPLETED, Results = new List<string>() });
            }

            public Task<PowershellExecutionResponse> LaunchPowershellProcessAsync(string encodedPowershellCommand, int timeout, ExecutionArchitecture executionArchitecture, bool isUserInteractive = false, bool runAsAdmin = false, PowershellCommandData commandData = null) => throw new NotSupportedException();

            public Task<PowershellExecutionResponse> LaunchPowershellProcessAsync(PowershellExecutionInput powershellExecutionInput, PowershellCommandData commandData = null) => throw new NotSupportedException();

            public Task<PowershellExecutionResult> ExecutePowershellAsync(string powershellCommand, int timeout = 300) => throw new NotSupportedException();
        }

        /// <summary>
        /// Answers an interface's calls by member name.
        /// </summary>
        private class StandIn<T> : RealProxy
        {
            private readonly Func<string, object[], object> answer;

            private StandIn(Func<string, object[], object> answer) : base(typeof(T)) => this.answer = answer;

            public static T Of(Func<string, object[], object> answer) => (T)new StandIn<T>(answer).GetTransparentProxy();

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                var returnType = ((System.Reflection.MethodInfo)call.MethodBase).ReturnType;
                var value = answer(call.MethodName, call.Args) ?? (returnType.IsValueType && returnType != typeof(void) ? Activator.CreateInstance(returnType) : null);
                return new ReturnMessage(value, null, 0, call.LogicalCallContext, call);
            }
        }
    }
}
