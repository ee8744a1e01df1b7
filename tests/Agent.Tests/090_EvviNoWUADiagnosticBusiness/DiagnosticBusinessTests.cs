using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Agent.Tests.DorriVel;
using EvviNo.Hub.Device.Management.WinMock.Extensions;
using EvviNo.Hub.Win32Agent.AppXBusiness.DI;
using EvviNo.Hub.Win32Agent.DI;
using EvviNo.WUA.Diagnostic.Business;
using EvviNo.WUA.Diagnostic.Business.DeviceStatus.State;
using EvviNo.WUA.Diagnostic.Business.LogAggregator;
using EvviNo.WUA.Diagnostic.Business.LogProcessor;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.Win32;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using VELVEREN.Win32.Agent.Entity.Diagnostic.Enums;
using VELVEREN.Win32.Agent.Entity.Diagnostic.Request;
using VELVEREN.Win32.Agent.Entity.Diagnostic.Response;
using VELVEREN.Win32.Unified.Diagnostic;
using VELVEREN.Win32.Unified.Handlers;
using VELVEREN.Win32.Unified.Rest;
using VELVEREN.Win32.Utilities.DI;
using VELVEREN.Win32.Utilities.GenericHelper;
using VELVEREN.Win32.Utilities.Wrapper.Abstract;
using Xunit;

namespace Agent.Tests.WuaDiagnosticBusiness
{
    /// <summary>
    /// The diagnostic business as the agent registers it (AddDiagnosticBusiness on top of the
    /// utilities); the device is Mono's registry.
    /// </summary>
    public class DiagnosticBusinessTests : IDisposable
    {
        private const string TestKey = @"SOFTWARE\LANVAREN\AgentTests\Diagnostics";
        private readonly Microsoft.Win32.RegistryKey baseKey = Microsoft.Win32.RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
        private readonly string folder = Path.Combine(Path.GetTempPath(), "diag-tests-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            baseKey.DeleteSubKeyTree(TestKey, false);
            if (Directory.Exists(folder))
            {
                Directory.Delete(folder, true);
            }
        }

        private class AgentState : IState
        {
            public Status Get() => new Status
            {
                Name = "Agent",
                Messages = { ["Service"] = new List<StatusMessage> { new StatusMessage { Text = "Running <ok>" }, new StatusMessage { Text = "https://help.test/agent", MessageType = MessageType.Link } } }
            };
        }

        /// <summary>
        /// The agent helper as far as these paths read it (running as the user, not as system;
        /// the server name and agent version of the log upload); any other member throws.
        /// </summary>
        private class HelperStandIn : RealProxy
        {
            public HelperStandIn() : base(typeof(IHelper)) { }

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                switch (call.MethodName)
                {
                    case "get_" + nameof(IHelper.IsSystemContext):
                        return new ReturnMessage(false, null, 0, call.LogicalCallContext, call);
                    case nameof(IHelper.GetServerName):
                        return new ReturnMessage("uem.test", null, 0, call.LogicalCallContext, call);
                    case nameof(IHelper.GetCurrentAgentVersion):
                        return new ReturnMessage("1.0.0.0", null, 0, call.LogicalCallContext, call);
                    default:
                        return new ReturnMessage(new NotSupportedException(call.MethodName), call);
                }
            }
        }

        private static IServiceProvider Services()
        {
            var services = new ServiceCollection()
                .AddLogging()
                .AddWin32UtilitiesCore()
                .AddDeviceManagement()
                .AddSingleton((IHelper)new HelperStandIn().GetTransparentProxy())
                .AddDiagnosticBusiness()
                .AddTransient<IState, AgentState>()
                .BuildServiceProvider();
            ServiceProviderHandle.ServiceProvider = services;
            return services;
        }

        [Fact]
        public void CreateDeviceStatusReport_WritesTheStatusOfEveryStateAsHtml()
        {
            var handler = Services().GetRequiredService<IDiagnosticHandler>();

            var path = handler.CreateDeviceStatusReport("HubStatus.html", folder);

            Assert.Equal(Path.Combine(folder, "HubStatus.html"), path);
            var html = File.ReadAllText(path);
            Assert.Contains("<h2>Agent</h2>", html);
            Assert.Contains("<th>Service</th><td>Running &lt;ok&gt;<br/><a href=\"https://help.test/agent\">", html);
        }

        [Fact]
        public void AggregateLogs_ZipsTheRequestedRegistryKeys()
        {
            using (var key = baseKey.CreateSubKey(TestKey))
            {
                key.SetValue("Mode", "Diagnose");
                key.SetValue("Servers", new[] { "alpha", "beta" }, RegistryValueKind.MultiString);
                key.SetValue("Blob", new byte[] { 0x0A, 0xFF }, RegistryValueKind.Binary);
            }

            var aggregator = Services().GetRequiredService<IAggregator>();
            var option = new DiagnosticsOption
            {
                LogRequest = new LogRequest { PackageType = PackageType.Hub },
                Packages =
                {
                    new Package
                    {
                        Name = "Hub",
                        PackageItems = { new PackageItem { Name = "Settings", Id = "1", RegistryKeys = { new VELVEREN.Win32.Agent.Entity.Diagnostic.Request.RegistryKey { Hive = HiveType.HKLM, SubKey = TestKey, Win64 = true } } } }
                    }
                }
            };

            var zip = aggregator.AggregateLogs(option, false);

            Assert.EndsWith(".zip", zip);
            using (var archive = ZipFile.OpenRead(zip))
            {
                var entry = archive.Entries.Single(e => e.FullName.Replace('\\', '/').EndsWith("/Settings/RegistryExport.txt"));
                using (var reader = new StreamReader(entry.Open()))
                {
                    var content = reader.ReadToEnd();
                    Assert.Contains("Diagnostics", content);
                    Assert.Contains("Diagnose", content);
                    Assert.Contains("alpha", content);
                    Assert.Contains("0A-FF", content);
                }
            }

            File.Delete(zip);
        }

        [Fact]
        public async Task MultiPartLogUpload_FailsWhenAChunkIsRefusedOnEveryAttempt()
        {
            var services = Services();
            Directory.CreateDirectory(folder);
            var zip = Path.Combine(folder, "Hub.zip");
            File.WriteAllBytes(zip, new byte[] { 1, 2, 3 });
            // The server opens the transaction and merges, but refuses the chunk.
            var server = StandIn<IUemSecureRestClient>.Of((member, args) => new HttpResponseMessage(member == nameof(IUemSecureRestClient.PutAsync) ? HttpStatusCode.InternalServerError : HttpStatusCode.OK)
            {
                Content = new StringContent("{\"transaction_uuid\":\"" + Guid.NewGuid() + "\"}")
            });
            var device = StandIn<IUnifiedHandler>.Of((member, args) => member == nameof(IUnifiedHandler.FetchDeviceUdidAsync) ? "UDID1" : "bundle");
            var processor = new MultiPartLogProcessor(
                services.GetRequiredService<IZipFileManager>(),
                device,
                services.GetRequiredService<IHelper>(),
                server,
                services.GetRequiredService<IFileSystemWrapper>(),
                NullLogger<MultiPartLogProcessor>.Instance);

            var result = await processor.ProcessLogAsync(zip);

            Assert.False(result.IsSuccessStatusCode);
        }
    }
}
