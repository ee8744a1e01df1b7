using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using EvviNo.Hub.DeviceManagementResources.DeviceLogs;
using EvviNo.Hub.DeviceManagementResources.DI;
using EvviNo.Hub.Win32Agent.Common.Rest;
using Microsoft.Extensions.DependencyInjection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using Newtonsoft.Json.Linq;
using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.Agent.Entity.DeviceLogsSample;
using VELVEREN.Win32.Unified.Handlers;
using VELVEREN.Win32.Unified.Rest;
using VELVEREN.Win32.Utilities.GenericHelper;
using Xunit;

namespace Agent.Tests.DeviceManagementResourcesDeviceLogs
{
    /// <summary>
    /// The device logs sender as the agent registers it; the server is a message handler.
    /// </summary>
    public class DeviceLogsSenderTests
    {
        /// <summary>
        /// The agent helper as far as the sender reads it (the server name); any other member
        /// throws.
        /// </summary>
        private class HelperStandIn : RealProxy
        {
            public HelperStandIn() : base(typeof(IHelper)) { }

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                return call.MethodName == nameof(IHelper.GetServerName)
                    ? new ReturnMessage("uem.test", null, 0, call.LogicalCallContext, call)
                    : new ReturnMessage(new NotSupportedException(call.MethodName), call);
            }
        }

        private class Server : HttpMessageHandler
        {
            private readonly Queue<HttpStatusCode> answers;

            public Server(params HttpStatusCode[] answers) => this.answers = new Queue<HttpStatusCode>(answers);

            public List<(Uri Uri, string Body)> Requests { get; } = new List<(Uri, string)>();

            protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                Requests.Add((request.RequestUri, await request.Content.ReadAsStringAsync()));
                return new HttpResponseMessage(answers.Dequeue());
            }
        }

        private class ServerClient : RestClient, IUemSecureRestClient
        {
            public ServerClient(Server server) : base(new HttpClient(server)) { }
            public bool RetryWithServerDateTime { get; set; }
            public bool HandleServerVersionUpgrade { get; set; }
            public HttpStatusCode RetryWithDateTimeOnStatus { get; set; }
            public Task<(bool success, HttpStatusCode statusCode)> GetFileAsync(string filePath, string requestUri, Func<HttpResponseMessage, Task> errorHandler = null, Dictionary<string, string> headers = null, AuthenticationLevel authenticationLevel = AuthenticationLevel.Internal)
                => Task.FromResult((false, HttpStatusCode.NotFound));
        }

        private class Device : IUnifiedHandler
        {
            public string Uuid { get; set; } = "5d1f0c9e-0000-4000-8000-000000000001";
            public Task<string> FetchDeviceUdidAsync() => Task.FromResult("UDID");
            public Task<string> FetchHMacKeyAsync() => Task.FromResult("hmac");
            public string GetBundleId() => "bundle";
            public void InvalidateCachedDeviceUDID() { }
            public void CacheHmacToken(string hmacToken) { }
            public Task<string> FetchDeviceUuidAsync() => Task.FromResult(Uuid);
            public Task ForceDmCheckInAsync() => Task.CompletedTask;
            public Task<AgentBehaviourType> GetAgentBehaviourTypeAsync() => Task.FromResult(default(AgentBehaviourType));
            public SampleType GetDefaultSampleType() => default;
            public int GetDeviceType() => 0;
            public PlatformType GetPlatformType() => default;
            public bool IsCommandPostAckRequired(DeviceQueueCommandType type) => false;
            public bool IsCommandPreAckRequired(DeviceQueueCommandType type) => false;
            public Task ReconcileDeviceUdidAsync() => Task.CompletedTask;
        }

        private static ISendDeviceLogs Sender(Server server, Device device) => new ServiceCollection()
            .AddLogging()
            .AddSingleton((IHelper)new HelperStandIn().GetTransparentProxy())
            .AddSingleton<IUnifiedHandler>(device)
            .AddSingleton<IUemSecureRestClient>(new ServerClient(server))
            .AddDeviceLogsServices()
            .BuildServiceProvider()
            .GetRequiredService<ISendDeviceLogs>();

        private static readonly Guid SourceUuid = Guid.Parse("0b6f8c3a-0000-4000-8000-0000000000aa");

        private static DeviceLogsSampleEntity Sample() => new DeviceLogsSampleEntity
        {
            Logs = new List<Logs> { new Logs { SourceUuid = SourceUuid, LogData = new byte[] { 1, 2 } } }
        };

        [Fact]
        public async Task SendDeviceLogs_PostsTheSampleToTheDevicesLogEndpoint()
        {
            var server = new Server(HttpStatusCode.OK);
            var device = new Device();

            Assert.True(await Sender(server, device).SendDeviceLogsAsync(Sample()));

            var (uri, body) = server.Requests.Single();
            Assert.Equal($"https://uem.test/devicesgateway/device-log/devices/{device.Uuid}", uri.ToString());
            Assert.Equal(SourceUuid, (Guid)JObject.Parse(body)["logs"][0]["source_uuid"]);
        }

        [Fact]
        public async Task SendDeviceLogs_RetriesAServerErrorButNotARejection()
        {
            var retried = new Server(HttpStatusCode.ServiceUnavailable, HttpStatusCode.OK);
            Assert.True(await Sender(retried, new Device()).SendDeviceLogsAsync(Sample()));
            Assert.Equal(2, retried.Requests.Count);

            var rejected = new Server(HttpStatusCode.BadRequest);
            Assert.False(await Sender(rejected, new Device()).SendDeviceLogsAsync(Sample()));
            Assert.Single(rejected.Requests);
        }

        [Fact]
        public async Task SendDeviceLogs_WithoutADeviceUuid_SendsNothingAndReportsFailure()
        {
            var server = new Server(HttpStatusCode.OK);

            Assert.False(await Sender(server, new Device { Uuid = null }).SendDeviceLogsAsync(Sample()));
            Assert.Empty(server.Requests);
        }
    }
}
