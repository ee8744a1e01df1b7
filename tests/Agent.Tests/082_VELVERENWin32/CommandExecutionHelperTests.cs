using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Agent.Tests.DorriVel;
using Core.Business;
using Core.Model;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using VELVEREN.Win32.Utilities;
using VELVEREN.Win32.Utilities.DI;
using VELVEREN.Win32.Utilities.GenericHelper;
using VELVEREN.Win32.Utilities.Platforms.Windows.CommandExecutionHelper;
using VELVEREN.Win32.Utilities.RegistryManager;
using VELVEREN.Win32.Utilities.Time;
using Xunit;

namespace Agent.Tests.Win32Utilities
{
    /// <summary>
    /// The HMAC-signed calls and the server version check of the command execution helper.
    /// </summary>
    public class CommandExecutionHelperTests : IDisposable
    {
        private readonly IServiceProvider savedProvider = ServiceProviderHandle.ServiceProvider;
        private readonly List<string> calls = new List<string>();

        public void Dispose() => ServiceProviderHandle.ServiceProvider = savedProvider;

        private CommandExecutionHelper Create(string storedServerVersion) => new CommandExecutionHelper(
            StandIn<IHelper>.Of((name, args) =>
            {
                calls.Add(name);
                return name == "get_" + nameof(IHelper.OmadmEnrolled) ? (object)true : null;
            }),
            StandIn<ICommandManager>.Of((name, args) => null),
            StandIn<IAgentSettingBusiness>.Of((name, args) => new AgentSettingModel { Key = "ServerVersion", Value = storedServerVersion }),
            StandIn<IAgentSettingsHandler>.Of((name, args) =>
            {
                calls.Add(name);
                return null;
            }),
            StandIn<IRegistryManager>.Of((name, args) => null),
            NullLogger<CommandExecutionHelper>.Instance);

        [Fact]
        public async Task ServerVersionFromTheNinthToTheTenthRelease_FetchesTheAgentSettings()
        {
            await Create("24.9.0.0").StoreServerVersionAndHandleServerUpgradeAsync("24.10.0.0");

            Assert.Contains(nameof(IAgentSettingsHandler.FetchAndSaveAllAgentSettingsSettingsEndPointAsync), calls);
            Assert.Contains(nameof(IHelper.StoreServerVersionAsync), calls);
        }

        [Fact]
        public async Task HmacGet_ForbiddenByTheServersClock_IsRetriedAsAGet()
        {
            ServiceProviderHandle.ServiceProvider = new ServiceCollection()
                .AddSingleton<IHandleDateTime>(new DateTimeHandler(null, null, null, NullLogger<DateTimeHandler>.Instance))
                .BuildServiceProvider();
            var server = new TcpListener(IPAddress.Loopback, 0);
            server.Start();
            try
            {
                var served = ServeAsync(server,
                    $"HTTP/1.1 403 Forbidden\r\nDate: {DateTime.UtcNow.AddHours(2):r}\r\nContent-Length: 0\r\nConnection: close\r\n\r\n",
                    "HTTP/1.1 200 OK\r\nContent-Length: 9\r\nConnection: close\r\n\r\n<profile>");
                var url = $"http://localhost:{((IPEndPoint)server.LocalEndpoint).Port}/deviceservices/settings";

                var answer = await Create("24.10.0.0").HmacGetAsync(url, "0123456789ABCDEF", "device-hmac-token", "com.lanvaren.windowsprotectionagent");

                Assert.Equal("<profile>", answer);
                Assert.Equal(new[] { "GET", "GET" }, await served);
            }
            finally
            {
                server.Stop();
            }
        }

        /// <summary>Answers one request per connection with the given raw responses, in turn; gives back the requests' methods.</summary>
        private static async Task<List<string>> ServeAsync(TcpListener server, params string[] responses)
        {
            var methods = new List<string>();
            foreach (var response in responses)
            {
                using (var client = await server.AcceptTcpClientAsync().ConfigureAwait(false))
                using (var stream = client.GetStream())
                {
                    var reader = new StreamReader(stream, Encoding.ASCII);
                    methods.Add((await reader.ReadLineAsync().ConfigureAwait(false)).Split(' ')[0]);
                    while (!string.IsNullOrEmpty(await reader.ReadLineAsync().ConfigureAwait(false)))
                    {
                    }

                    var bytes = Encoding.ASCII.GetBytes(response);
                    await stream.WriteAsync(bytes, 0, bytes.Length).ConfigureAwait(false);
                }
            }

            return methods;
        }
    }
}
