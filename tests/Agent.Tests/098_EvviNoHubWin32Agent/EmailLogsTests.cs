using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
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
using EvviNo.Hub.Win32Agent.DI;
using Microsoft.Extensions.DependencyInjection;
using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.Agent.Entity.DeviceSensors;
using VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions;
using VELVEREN.Win32.Unified.Handlers;
using VELVEREN.Win32.Utilities.GenericHelper;
using VELVEREN.Win32.Utilities.Powershell;
using Xunit;
using ExecutionContext = VELVEREN.Win32.Agent.Entity.DeviceSensors.ExecutionContext;

namespace Agent.Tests.Win32Agent
{
    /// <summary>
    /// The Hub app's "Email logs" (LORDADEX.Hub.EmailLogs) as the service's message handlers take it.
    /// </summary>
    public class EmailLogsTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "email-logs-" + Guid.NewGuid().ToString("N"));

        public void Dispose() => Directory.Delete(folder, true);

        [Fact]
        public async Task EmailLogs_ZipsTheHubLogs_AndOpensAMailToSupportWithThem()
        {
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "Diagnostics.xml"), "<Diagnostics><Package Type=\"Diagnostic\"><PackageItem Name=\"HubLogs\" Id=\"1\" /></Package></Diagnostics>");
            var powershell = new PowershellRecorder();
            var services = new ServiceCollection()
                .AddLogging()
                .AddWin32UtilitiesCore()
                .AddDeviceManagement()
                .AddSingleton(StandIn<IHelper>.Of((name, args) => name == "get_AgentBinaryPath" ? folder : name == "GetServerName" ? "server.test" : (object)false))
                .AddSingleton<IPowershellExecutionHelper>(powershell)
                .AddSingleton(StandIn<IAgentSettingBusiness>.Of((name, args) => Task.FromResult(new AgentSettingModel { Value = "help@support.test" })))
                .AddSingleton(StandIn<IUnifiedHandler>.Of((name, args) => Task.FromResult("UDID-1")))
                .AddDiagnosticBusiness()
                .AddWin32AgentMessageHandlerDependencies();

            using (var provider = services.BuildServiceProvider())
            {
                var handler = provider.GetRequiredService<IHubMessageHandlerFactory>().GetHandler("LORDADEX.Hub.EmailLogs");
                await handler.HandleMessageAsync(new HubMessage { Name = "LORDADEX.Hub.EmailLogs" });
            }

            var mail = Assert.Single(powershell.Commands, c => c.StartsWith("Start-Process 'mailto:"));
            Assert.StartsWith("Start-Process 'mailto:help@support.test?subject=Logs+for++server.test", mail);
            var explorer = Assert.Single(powershell.Commands, c => c.StartsWith("Start-Process 'explorer.exe'"));
            var zip = Regex.Match(explorer, "/select,\"(.*)\"").Groups[1].Value;
            Assert.EndsWith(".zip", zip);
            Assert.True(File.Exists(zip));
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
                return new ReturnMessage(answer(call.MethodName, call.Args), null, 0, call.LogicalCallContext, call);
            }
        }
    }
}
