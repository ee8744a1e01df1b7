using System;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using EvviNo.Hub.Sdk.Console.Apis;
using EvviNo.Hub.Sdk.Console.DataContracts.LanvarenAuthenticationService;
using EvviNo.Hub.Sdk.Console.Settings;
using EvviNo.Hub.Sdk.Diagnostics;
using EvviNo.Hub.Sdk.Diagnostics.Platforms.Standard20;
using Microsoft.Extensions.Logging.Abstractions;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Agent.Tests.SdkConsole
{
    public class ConsoleApiTests
    {
        private readonly MemorySettingsCache cache = new MemorySettingsCache();

        private AwEndpoints Endpoints(string host = "https://Console.Test")
        {
            var endpoints = new AwEndpoints(cache, productionAutodiscovery: true) { MdmHostUrl = host };
            return endpoints;
        }

        private static HttpResponseMessage Json(string json, HttpStatusCode status = HttpStatusCode.OK) =>
            new HttpResponseMessage(status) { Content = new StringContent(json, Encoding.UTF8, "application/json") };

        [Fact]
        public async Task Beacon_PostsTheDeviceCheckIn_AndDecodesTheAgentSettingsXml()
        {
            var xml = "<wap-provisioningdoc id=\"p1\" name=\"agent\"><characteristic type=\"Beacon\"><parm name=\"Interval\" value=\"15\" /></characteristic></wap-provisioningdoc>";
            var handler = new StubHandler(_ => Json("{\"d\":{\"AgentSenttingPayload\":\"" + Convert.ToBase64String(Encoding.UTF8.GetBytes(xml)) + "\",\"Status\":1}}"));
            var factory = new StubClientFactory(handler);
            var settings = new TestConsoleSettings(cache) { DeviceUdid = "udid-1" };
            var systemInfo = new SystemInfo();
            var api = new BeaconApi(NullLogger<BeaconApi>.Instance, Endpoints(), settings, new PackageInfo { ApplicationVersion = "23.1" }, systemInfo, factory);

            var result = await api.SendBeaconAsync("wns://channel", null);

            Assert.Equal("15", result.Characteristic.Parm[0].Value);
            var (request, body) = Assert.Single(handler.Sent);
            Assert.Equal("https://console.test/DeviceServices/LanvaRenBeacon.svc/CheckIn", request.RequestUri.ToString());
            Assert.Equal("HttpClient", Assert.Single(factory.Names));
            var payload = JObject.Parse(body)["payLoad"];
            Assert.Equal("udid-1", (string)payload["DeviceIdentifier"]);
            Assert.Equal("wns://channel", (string)payload["WNS"]);
            Assert.Equal("com.test.hub", (string)payload["BundleId"]);
            Assert.Equal("23.1", (string)payload["AgentVersion"]);
            Assert.Equal(systemInfo.OsVersion, (string)payload["OsVersion"]);

            // Without a console host there is no check-in at all.
            Assert.Null(await new BeaconApi(NullLogger<BeaconApi>.Instance, Endpoints(""), settings, new PackageInfo(), systemInfo, factory).SendBeaconAsync("wns://channel", null));
            Assert.Single(handler.Sent);
        }

        [Fact]
        public async Task EmailDiscovery_LooksUpTheDomainOfTheAddress_AndGivesNullForNoDomainOrAFailedReply()
        {
            var status = HttpStatusCode.OK;
            var handler = new StubHandler(_ => Json("{\"GreenboxUrl\":\"https://gb.test\",\"TenantGroup\":\"tenant\",\"Status\":1}", status));
            var api = new AutodiscoveryApi(NullLogger<AutodiscoveryApi>.Instance, new StubClientFactory(handler), Endpoints());

            var found = await api.EmailDiscoveryAsync("user@corp.test");

            Assert.Equal("https://gb.test", found.GreenboxUrl);
            Assert.Equal("https://discovery.example/autodiscovery/DeviceRegistry.aws/v2/gbdomainlookup/domain/corp.test", handler.Sent[0].Request.RequestUri.ToString());
            Assert.Null(await api.EmailDiscoveryAsync("user"));
            Assert.Single(handler.Sent);
            status = HttpStatusCode.NotFound;
            Assert.Null(await api.LookupGroupIdAsync("user@corp.test"));
            Assert.EndsWith("/awcredentials.aws/v2/domainlookup/domain/corp.test", handler.Sent[1].Request.RequestUri.ToString());
        }

        [Fact]
        public async Task Credentials_GoWithTheGroupIdAsActivationCode_AndAClearedHostSendsNothing()
        {
            var handler = new StubHandler(_ => Json("{\"Status\":\"Success\",\"AWHMACKey\":\"hmac-key\",\"UserId\":\"7\"}"));
            var endpoints = Endpoints();
            var service = new LanvaRenAuthenticationService(new StubClientFactory(handler), NullLogger<LanvaRenAuthenticationService>.Instance, endpoints);

            var response = await service.ValidateLanvaRenUserCredential("alice", "secret", "udid-1", "group-1", "12", "com.test.hub");

            Assert.Equal("hmac-key", response.AWHMACKey);
            var (request, body) = Assert.Single(handler.Sent);
            Assert.Equal("https://Console.Test/DeviceServices/AuthenticationEndpoint.aws", request.RequestUri.OriginalString);
            var sent = JObject.Parse(body);
            Assert.Equal("group-1", (string)sent["ActivationCode"]);
            Assert.Equal("com.test.hub", (string)sent["AuthenticationGroup"]);
            Assert.Equal("2", (string)sent["AuthenticationType"]);

            endpoints.ClearEndpoints();
            Assert.Null(await service.ValidateLanvaRenUserCredential("alice", "secret", "udid-1", "group-1", "12", "com.test.hub"));
            Assert.Single(handler.Sent);
        }

        [Fact]
        public async Task DeviceOta_ReadsTheToken_GivesNullOnFailure_AndRethrowsAMissingHost()
        {
            var status = HttpStatusCode.OK;
            var handler = new StubHandler(_ => Json("{\"token\":\"ota-token\"}", status));
            var factory = new StubClientFactory(handler);

            var response = await new DeviceServiceApi(NullLogger<DeviceServiceApi>.Instance, factory, Endpoints()).GetDeviceOtaAsync();

            Assert.Equal("ota-token", response.Token);
            Assert.Equal("https://console.test/DeviceServices/AuthorizationTokens/DeviceOta", handler.Sent[0].Request.RequestUri.ToString());
            Assert.Equal("DeviceServices", factory.Names[0]);
            status = HttpStatusCode.Unauthorized;
            Assert.Null(await new DeviceServiceApi(NullLogger<DeviceServiceApi>.Instance, factory, Endpoints()).GetDeviceOtaAsync());
            await Assert.ThrowsAsync<ArgumentException>(() => new DeviceServiceApi(NullLogger<DeviceServiceApi>.Instance, factory, Endpoints(" ")).GetDeviceOtaAsync());
        }

        [Fact]
        public async Task GroupIdValidation_PostsToTheGivenDeviceServices_AndRejectsAMissingRequest()
        {
            var handler = new StubHandler(_ => new HttpResponseMessage(HttpStatusCode.BadRequest));
            var api = new GroupIdValidationApi(NullLogger<GroupIdValidationApi>.Instance, new StubClientFactory(handler), Endpoints());
            var request = new GroupIdValidationRequest
            {
                Header = new RequestHeaderCollection { ProtocolRevision = 6, Language = "en", Mode = 1 },
                Device = new DeviceDetail { Identifier = "udid-1", Type = 12 },
                GroupId = "group-1",
            };

            var response = await api.ValidateGroupIdentifierAsync(request, "https://ds.test");

            Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
            Assert.Equal("https://ds.test/DeviceServices/Enrollment/LanvaRenEnroll.aws/ValidateGroupIdentifier", handler.Sent[0].Request.RequestUri.ToString());
            Assert.Equal("group-1", (string)JObject.Parse(handler.Sent[0].Body)["GroupId"]);
            await api.ValidateGroupIdentifierAsync(request);
            Assert.Equal("https://Console.Test/DeviceServices/Enrollment/LanvaRenEnroll.aws/ValidateGroupIdentifier", handler.Sent[1].Request.RequestUri.OriginalString);
            await Assert.ThrowsAsync<ArgumentException>(() => api.ValidateGroupIdentifierAsync(null));
        }
    }
}
