using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Text;
using System.Threading.Tasks;
using EvviNo.Hub.DeviceManagementResources.DI;
using EvviNo.Hub.DeviceManagementResources.LookUpValue;
using EvviNo.Hub.DeviceManagementResources.Scripts.ScriptVariables;
using EvviNo.Hub.Win32Agent.DI;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Win32;
using VELVEREN.Win32.Agent.Entity.Script;
using VELVEREN.Win32.Unified.Handlers;
using VELVEREN.Win32.Unified.Rest;
using VELVEREN.Win32.Utilities.Platforms.Windows.Environment;
using VELVEREN.Win32.Utilities.UserInfo;
using Xunit;

namespace Agent.Tests.DeviceManagementResources
{
    /// <summary>
    /// The lookup values scripts and profiles are filled with, as AddDeviceManagementResources registers
    /// them: kept in hubagent.litedb (a folder of the test's own) and fetched from the devices gateway, a
    /// recording stand-in for the agent's REST client, when one is missing. The collection runs alone, as
    /// it writes the agent's server name to the registry.
    /// </summary>
    [Collection(nameof(LookUpValueTests))]
    public class LookUpValueTests : IDisposable
    {
        private const string ConsoleSettings = @"SOFTWARE\LANVAREN\BEACON\CONSOLE SETTINGS";
        private readonly RegistryKey baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
        private readonly string commonData = Path.Combine(Path.GetTempPath(), "lookups_" + Guid.NewGuid().ToString("N"));
        private readonly Server server = new Server();
        private readonly ServiceProvider agent;

        public LookUpValueTests()
        {
            using (var settings = baseKey.CreateSubKey(ConsoleSettings))
            {
                settings.SetValue("Server", "uem.test");
            }

            agent = new ServiceCollection()
                .AddLogging()
                .AddSingleton<IEnvironmentWrapper>(new CommonDataIn(commonData))
                .AddSingleton((IUemSecureRestClient)server.GetTransparentProxy())
                .AddSingleton((IUnifiedHandler)new Answering(typeof(IUnifiedHandler), "FetchDeviceUuidAsync", "device-1").GetTransparentProxy())
                .AddSingleton((IUserProvider)new Answering(typeof(IUserProvider), "GetUserUuidAsync", "user-1").GetTransparentProxy())
                .AddWin32UtilitiesCore()
                .AddProvider()
                .AddDeviceManagementResources()
                .BuildServiceProvider();
        }

        public void Dispose()
        {
            agent.Dispose();
            using (var settings = baseKey.OpenSubKey(ConsoleSettings, true))
            {
                settings?.DeleteValue("Server", false);
            }

            if (Directory.Exists(commonData))
            {
                Directory.Delete(commonData, true);
            }
        }

        [Fact]
        public async Task LookUps_ComeFromTheServerOnceAndThenFromTheStore()
        {
            server.Answer = Payload(("DeviceSerial", "SN-1"), ("Owner", "Owner"));
            var lookUps = agent.GetRequiredService<ILookUpValueHandler>();

            Assert.Equal("SN-1", (await lookUps.GetLookUpValueAsync(new[] { "DeviceSerial" }))["DeviceSerial"]);
            Assert.Equal("https://uem.test/devicesgateway/users/user-1/devices/device-1/lookups", Assert.Single(server.Gets));

            Assert.Equal("SN-1", (await lookUps.GetLookUpValueAsync(new[] { "DeviceSerial" }))["DeviceSerial"]);
            Assert.Single(server.Gets);
        }

        [Fact]
        public async Task LookUps_AreAllOrNothing_AndAValueEqualToItsNameIsNone()
        {
            server.Answer = Payload(("DeviceSerial", "SN-1"), ("Owner", "Owner"));

            Assert.Empty(await agent.GetRequiredService<ILookUpValueHandler>().GetLookUpValueAsync(new[] { "DeviceSerial", "Owner" }));
        }

        [Fact]
        public async Task LookUps_AreFetchedAgainAfterARequestTimesOut()
        {
            server.Answer = Payload(("DeviceSerial", "SN-1"));
            server.TimeOuts = 1;

            var lookUps = await agent.GetRequiredService<ILookUpValueHandler>().GetLookUpValueAsync(new[] { "DeviceSerial" });

            Assert.Equal("SN-1", lookUps["DeviceSerial"]);
            Assert.Equal(2, server.Gets.Count);
        }

        [Fact]
        public async Task ScriptVariables_ATypographicApostropheStaysInsideTheValue()
        {
            var variables = new[]
            {
                new ScriptVariables { Name = Convert.ToBase64String(Encoding.UTF8.GetBytes("OWNER")), Value = Convert.ToBase64String(Encoding.UTF8.GetBytes("O\u2019Brien")) }
            };

            var script = await agent.GetRequiredService<IScriptVariableHandler>().AddScriptVariablesAsync(new StringBuilder("Write-Output $env:OWNER"), variables);

            Assert.Equal("${env:OWNER} = 'O\u2019\u2019Brien';" + Environment.NewLine + "Write-Output $env:OWNER", script.ToString());
        }

        private static string Payload(params (string key, string value)[] lookUps)
        {
            string Encode(string text) => Convert.ToBase64String(Encoding.UTF8.GetBytes(text));
            var items = new List<string>();
            foreach (var (key, value) in lookUps)
            {
                items.Add($"{{\"key\":\"{Encode(key)}\",\"value\":\"{Encode(value)}\"}}");
            }

            return "[" + string.Join(",", items) + "]";
        }

        /// <summary>The agent's REST client towards the devices gateway: keeps the address of each GET and answers it.</summary>
        private sealed class Server : RealProxy
        {
            public Server() : base(typeof(IUemSecureRestClient)) { }

            public List<string> Gets { get; } = new List<string>();

            public string Answer { get; set; } = "[]";

            /// <summary>How many of the next GETs time out before one is answered.</summary>
            public int TimeOuts { get; set; }

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                if (call.MethodName != nameof(IUemSecureRestClient.GetAsync))
                {
                    return new ReturnMessage(new NotSupportedException(call.MethodName), call);
                }

                Gets.Add((string)call.Args[0]);
                if (TimeOuts > 0)
                {
                    TimeOuts--;
                    var timedOut = new TaskCompletionSource<HttpResponseMessage>();
                    timedOut.SetException(new TaskCanceledException());
                    return new ReturnMessage(timedOut.Task, null, 0, call.LogicalCallContext, call);
                }

                var response = new HttpResponseMessage(HttpStatusCode.OK) { Content = new StringContent(Answer, Encoding.UTF8, "application/json") };
                return new ReturnMessage(Task.FromResult(response), null, 0, call.LogicalCallContext, call);
            }
        }

        /// <summary>Answers the named member with the given text; any other member throws.</summary>
        private sealed class Answering : RealProxy
        {
            private readonly string member;
            private readonly string value;

            public Answering(Type type, string member, string value) : base(type)
            {
                this.member = member;
                this.value = value;
            }

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                return call.MethodName == member
                    ? new ReturnMessage(Task.FromResult(value), null, 0, call.LogicalCallContext, call)
                    : new ReturnMessage(new NotSupportedException(call.MethodName), call);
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
    }

    [CollectionDefinition(nameof(LookUpValueTests), DisableParallelization = true)]
    public sealed class LookUpValueCollection
    {
    }
}
