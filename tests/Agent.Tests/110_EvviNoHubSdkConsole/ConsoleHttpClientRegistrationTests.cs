using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Agent.Tests.SdkConsole;
using EvviNo.Hub.Sdk.Console;
using EvviNo.Hub.Sdk.Console.Apis;
using EvviNo.Hub.Sdk.Console.Security;
using EvviNo.Hub.Sdk.Console.Settings;
using EvviNo.Hub.Sdk.Settings;
using EvviNo.Sdk.Security;
using EvviNo.Sdk.Security.Hash;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;

namespace Agent.Tests.SdkConsoleHttp
{
    public class ConsoleHttpClientRegistrationTests
    {
        private readonly StubHandler network = new StubHandler(_ => new HttpResponseMessage(HttpStatusCode.OK));

        private IServiceProvider Services(string hmacKey)
        {
            var cache = new MemorySettingsCache();
            var vault = new MemoryTokenVault();
            var services = new ServiceCollection();
            services.AddLogging();
            services.AddSingleton<ITokenVault>(vault);
            services.AddTransient<IConsoleTokenVault, ConsoleTokenVault>();
            services.AddSingleton<IHashProvider>(new HashProvider(NullLogger.Instance));
            services.AddSingleton<IConsoleSettings>(new TestConsoleSettings(cache) { DeviceUdid = "udid-1" });
            services.AddSingleton<IAwEndpoints>(new AwEndpoints(cache, true) { DeviceServicesUrl = "https://DS.test/DeviceServices" });
            services.AddTransient<IDeviceService, DeviceServiceApi>();
            services.AddConsoleHttpClient();
            services.AddHttpClient("DeviceServices").ConfigurePrimaryHttpMessageHandler(() => network);
            var provider = services.BuildServiceProvider();
            if (hmacKey != null)
            {
                provider.GetService<IConsoleTokenVault>().SetHmacAsync(hmacKey).Wait();
            }

            return provider;
        }

        [Fact]
        public async Task DeviceServicesClient_SignsEachRequestWithTheStoredHmacKey()
        {
            var api = Services("hmac-key").GetService<IDeviceService>();

            await api.GetDeviceOtaAsync("udid-1", "com.test.hub", "12");

            var (request, body) = Assert.Single(network.Sent);
            string Header(string name) => request.Headers.GetValues(name).Single();
            Assert.Equal("https://ds.test/deviceservices/EvviNoOtaHandler.aws", request.RequestUri.ToString());
            Assert.Equal("com.test.hub", Header("aw-auth-group-id"));
            Assert.Equal("HMAC-SHA256", Header("aw-auth-signature-method"));
            Assert.False(request.Headers.Contains("x-lanvaren-authtoken"));
            Assert.Equal("application/json; charset=utf-8", request.Content.Headers.ContentType.ToString());
            string bodyHash;
            using (var sha = SHA256.Create())
            {
                bodyHash = Convert.ToBase64String(sha.ComputeHash(Encoding.UTF8.GetBytes(body)));
            }

            var signed = $"POST\n\n\napplication/json; charset=utf-8\n{Header("Date")}\n\n\n\n\n\naw-device-uid:udid-1\nds.test/deviceservices/evvinootahandler.aws{bodyHash}";
            using (var hmac = new HMACSHA256(Encoding.UTF8.GetBytes("hmac-key")))
            {
                Assert.Equal("udid-1:" + Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(signed))), Header("Authorization"));
            }
        }

        [Fact]
        public async Task DeviceServicesClient_WithoutAStoredKey_SendsNothing()
        {
            var api = Services(null).GetService<IDeviceService>();

            await Assert.ThrowsAsync<ArgumentException>(() => api.GetDeviceOtaAsync("udid-1", "com.test.hub", "12"));
            Assert.Empty(network.Sent);
        }
    }
}
