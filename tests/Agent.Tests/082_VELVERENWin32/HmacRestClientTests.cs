using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using EvviNo.Hub.Win32Agent.Common.Rest;
using EvviNo.Hub.Win32Agent.DI;
using Microsoft.Extensions.DependencyInjection;
using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.Unified.Handlers;
using VELVEREN.Win32.Unified.Rest;
using Xunit;

namespace Agent.Tests.Win32Utilities
{
    /// <summary>
    /// The HMAC-signed REST client (<see cref="IUemSecureRestClient"/>) against a local HttpListener.
    /// </summary>
    public class HmacRestClientTests : IDisposable
    {
        private const string Udid = "0123456789ABCDEF";
        private const string HmacToken = "device-hmac-token";

        private readonly HttpListener listener = new HttpListener();
        private readonly string baseUrl;
        private readonly List<(string Method, string Path, System.Collections.Specialized.NameValueCollection Headers, byte[] Body)> requests = new List<(string, string, System.Collections.Specialized.NameValueCollection, byte[])>();

        public HmacRestClientTests()
        {
            var socket = new TcpListener(IPAddress.Loopback, 0);
            socket.Start();
            var port = ((IPEndPoint)socket.LocalEndpoint).Port;
            socket.Stop();
            baseUrl = $"http://localhost:{port}/";
            listener.Prefixes.Add(baseUrl);
            listener.Start();
        }

        public void Dispose() => listener.Close();

        /// <summary>
        /// The device identity the signing reads (the agent's IUnifiedHandler, here fixed).
        /// </summary>
        private class Device : IUnifiedHandler
        {
            public string Hmac { get; set; } = HmacToken;
            public Task<string> FetchDeviceUdidAsync() => Task.FromResult(Udid);
            public Task<string> FetchHMacKeyAsync() => Task.FromResult(Hmac);
            public string GetBundleId() => "com.lanvaren.windowsprotectionagent";
            public void InvalidateCachedDeviceUDID() { }
            public void CacheHmacToken(string hmacToken) { }
            public Task<string> FetchDeviceUuidAsync() => Task.FromResult<string>(null);
            public Task ForceDmCheckInAsync() => Task.CompletedTask;
            public Task<AgentBehaviourType> GetAgentBehaviourTypeAsync() => Task.FromResult(default(AgentBehaviourType));
            public SampleType GetDefaultSampleType() => default;
            public int GetDeviceType() => 0;
            public PlatformType GetPlatformType() => default;
            public bool IsCommandPostAckRequired(DeviceQueueCommandType type) => false;
            public bool IsCommandPreAckRequired(DeviceQueueCommandType type) => false;
            public Task ReconcileDeviceUdidAsync() => Task.CompletedTask;
        }

        private IUemSecureRestClient CreateClient(Device device) => new ServiceCollection()
            .AddLogging()
            .AddWin32UtilitiesCore()
            .AddRestClientUtils()
            .AddSingleton<IUnifiedHandler>(device)
            .BuildServiceProvider()
            .GetRequiredService<IUemSecureRestClient>();

        private Task ServeAsync(HttpStatusCode status, string body, params (string Name, string Value)[] headers) => Task.Run(async () =>
        {
            var context = await listener.GetContextAsync().ConfigureAwait(false);
            using (var memory = new MemoryStream())
            {
                await context.Request.InputStream.CopyToAsync(memory).ConfigureAwait(false);
                requests.Add((context.Request.HttpMethod, context.Request.Url.AbsolutePath, context.Request.Headers, memory.ToArray()));
            }

            context.Response.StatusCode = (int)status;
            foreach (var (name, value) in headers)
            {
                context.Response.Headers[name] = value;
            }

            var bytes = Encoding.UTF8.GetBytes(body);
            await context.Response.OutputStream.WriteAsync(bytes, 0, bytes.Length).ConfigureAwait(false);
            context.Response.Close();
        });

        [Fact]
        public async Task Post_IsSignedWithTheDeviceHmacOverMethodDateHostPathAndBody()
        {
            using (var client = CreateClient(new Device()))
            {
                var served = ServeAsync(HttpStatusCode.OK, "{}");
                var response = await client.PostAsJsonAsync(baseUrl + "DeviceServices/Samples", new { Name = "sample" });
                await served;

                Assert.Equal(HttpStatusCode.OK, response.StatusCode);
                var (method, path, headers, body) = requests[0];
                Assert.Equal(Udid, headers["aw-device-uid"]);
                Assert.Equal("HMAC-SHA256", headers["aw-auth-signature-method"]);

                string bodyHash;
                using (var sha = SHA256.Create())
                {
                    bodyHash = Convert.ToBase64String(sha.ComputeHash(body));
                }

                var stringToSign = $"{method}\n\n\napplication/json\n{headers["Date"]}\n\n\n\n\n\naw-device-uid:{Udid}\nlocalhost{path.ToLowerInvariant()}{bodyHash}";
                using (var hmac = new HMACSHA256(Encoding.UTF8.GetBytes(HmacToken)))
                {
                    var expected = Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(stringToSign)));
                    Assert.Equal(Udid + ":" + expected, headers["Authorization"]);
                }
            }
        }

        [Fact]
        public async Task WithoutHmac_RequestGoesUnsigned()
        {
            using (var client = CreateClient(new Device { Hmac = null }))
            {
                var served = ServeAsync(HttpStatusCode.OK, "{}");
                await client.GetAsync(baseUrl + "deviceservices/status");
                await served;

                Assert.Null(requests[0].Headers["Authorization"]);
            }
        }

        [Fact]
        public async Task RejectedRequest_LaterRequestsAreDatedByTheServersClock()
        {
            using (var client = CreateClient(new Device()))
            {
                client.RetryWithServerDateTime = true;
                client.RetryWithDateTimeOnStatus = HttpStatusCode.Unauthorized;
                var serverDate = DateTime.UtcNow.AddHours(-3);

                var served = ServeAsync(HttpStatusCode.Unauthorized, "", ("Date", serverDate.ToString("R")));
                await client.GetAsync(baseUrl + "a");
                await served;
                served = ServeAsync(HttpStatusCode.OK, "{}");
                await client.GetAsync(baseUrl + "b");
                await served;

                var signedDate = DateTime.ParseExact(requests[1].Headers["Date"], "M/d/yyyy H:m:s", System.Globalization.CultureInfo.InvariantCulture);
                Assert.InRange((signedDate - serverDate).TotalMinutes, -2, 2);
            }
        }

        [Fact]
        public async Task GetFile_WritesTheBody_AndAFailedDownloadLeavesNoFile()
        {
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".bin");
            try
            {
                using (var client = CreateClient(new Device()))
                {
                    var served = ServeAsync(HttpStatusCode.OK, "payload");
                    var (success, status) = await client.GetFileAsync(path, baseUrl + "file");
                    await served;
                    Assert.True(success);
                    Assert.Equal(HttpStatusCode.OK, status);
                    Assert.Equal("payload", File.ReadAllText(path));

                    served = ServeAsync(HttpStatusCode.NotFound, "");
                    (success, status) = await client.GetFileAsync(path, baseUrl + "file");
                    await served;
                    Assert.False(success);
                    Assert.Equal(HttpStatusCode.NotFound, status);
                    Assert.False(File.Exists(path));
                }
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
