using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using System.Xml.Linq;
using ManagementServer;
using Microsoft.AspNetCore.Builder;
using Xunit;

namespace Hub.Tests.ManagementServer
{
    public sealed class ManagementServerTests : IAsyncLifetime
    {
        private readonly string dataDir = Path.Combine(Path.GetTempPath(), "management-server-" + Guid.NewGuid().ToString("N"));
        private WebApplication app;
        private HttpClient client;

        public async Task InitializeAsync()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            app = ManagementServerApp.Build(port, dataDir);
            await app.StartAsync();
            var serverCertificate = X509Certificate2.CreateFromPem(File.ReadAllText(Path.Combine(dataDir, "server.crt")));
            var handler = new HttpClientHandler { ServerCertificateCustomValidationCallback = (message, certificate, chain, errors) => certificate.Thumbprint == serverCertificate.Thumbprint };
            client = new HttpClient(handler) { BaseAddress = new Uri($"https://localhost:{port}") };
        }

        public async Task DisposeAsync()
        {
            client.Dispose();
            await app.DisposeAsync();
            Directory.Delete(dataDir, true);
        }

        [Fact]
        public async Task QueuedCommandIsFetchedByTheProcessorAndLeavesOnAcknowledgement()
        {
            var payload = "<wap-provisioningdoc id=\"p1\" name=\"Wifi\"><characteristic type=\"Wifi\" uuid=\"c1\" /></wap-provisioningdoc>";
            (await client.PostAsync("/admin/devices/UDID-1/commands?type=7", new StringContent(payload))).EnsureSuccessStatusCode();

            var poll = await client.PostAsync("/deviceservices/awmdmsdk/v3/processor",
                new StringContent("<Command><uid>UDID-1</uid><mode>User</mode><status /><cmdId /></Command>", Encoding.UTF8, "application/xml"));
            var command = XDocument.Parse(await poll.Content.ReadAsStringAsync());
            var cmd = command.Descendants("cmd").Single();
            Assert.Equal("7", cmd.Element("type").Value);
            Assert.Equal("Wifi", command.Element("cmd").Element("parms").Element("wap-provisioningdoc").Attribute("name").Value);

            var ack = await client.PostAsync("/deviceservices/awmdmsdk/v3/processor",
                new StringContent($"<Command><uid>UDID-1</uid><status>1</status><cmdId>{cmd.Element("id").Value}</cmdId></Command>", Encoding.UTF8, "application/xml"));
            Assert.Equal(string.Empty, await ack.Content.ReadAsStringAsync());
            var kept = Directory.GetFiles(Path.Combine(dataDir, "received", "command-acks", "UDID-1")).Single();
            Assert.Equal("1", XDocument.Load(kept).Root.Element("status").Value);
        }

        [Fact]
        public async Task PostedSampleIsKeptInTheDataFolder()
        {
            var sample = "{\"sample_type\":\"ProfileList\",\"profiles\":[]}";
            var response = await client.PostAsync("/devicesgateway/device-samples/v1/devices/3f1c0c7e-0000-4000-8000-000000000001", new StringContent(sample, Encoding.UTF8, "application/json"));

            Assert.True(response.IsSuccessStatusCode);
            var kept = Directory.GetFiles(Path.Combine(dataDir, "received", "device-samples", "3f1c0c7e-0000-4000-8000-000000000001")).Single();
            Assert.Equal(sample, File.ReadAllText(kept));
        }

        [Fact]
        public async Task EnrollmentStepsLeadToTheDeviceSettingsAndAreKeptInOrder()
        {
            async Task<JsonNode> PostStepAsync(string url, string session) =>
                JsonNode.Parse(await (await client.PostAsync(url, new StringContent($"{{\"Header\":{{\"SessionId\":{(session == null ? "null" : $"\"{session}\"")}}},\"Device\":{{\"Identifier\":\"DEV-1\"}}}}"))).Content.ReadAsStringAsync());
            string Plist(string challenge) => $"<plist version=\"1.0\"><dict><key>UDID</key><string>DEV-1</string><key>CHALLENGE</key><string>{challenge}</string></dict></plist>";
            const string Steps = "/deviceservices/enrollment/lanvarenenroll.aws/";

            var group = await PostStepAsync(Steps + "validategroupidentifier", null);
            var session = (string)group["Header"]["SessionId"];
            var credentials = await PostStepAsync(Steps + "validatelogincredentials", session);
            var redirect = await PostStepAsync(Steps + "createmdminstallurl", session);
            var install = await PostStepAsync((string)redirect["NextStep"]["InstallUrl"], session);
            var enrollUrl = (string)install["EnrollUrl"];
            var challenge = await client.PostAsync(enrollUrl, new StringContent(Plist(session)));
            var settings = XDocument.Parse(await (await client.PostAsync(enrollUrl, new StringContent(Plist(string.Empty)))).Content.ReadAsStringAsync());
            await client.PutAsync("/admin/published/deviceservices/enrollment/lanvarenenroll.aws/createmdminstallurl", new StringContent("{\"Status\":{\"Code\":1}}"));
            var published = await PostStepAsync(Steps + "createmdminstallurl", session);

            Assert.Equal("ValidateLoginCredentials", (string)group["NextStep"]["Type"]);
            Assert.False(string.IsNullOrEmpty(session));
            Assert.Equal("CreateMdmInstallUrl", (string)credentials["NextStep"]["Type"]);
            Assert.Equal(session, (string)credentials["Header"]["SessionId"]);
            Assert.Equal("RedirectToMdmInstallUrl", (string)redirect["NextStep"]["Type"]);
            Assert.True((bool)redirect["NextStep"]["IsContainerModeEnabled"]);
            Assert.Equal(HttpStatusCode.OK, challenge.StatusCode);
            var parms = settings.Descendants("parm").ToDictionary(p => p.Attribute("name").Value, p => p.Attribute("value").Value);
            Assert.Equal("DEV-1", parms["UDID"]);
            Assert.False(string.IsNullOrEmpty(parms["AuthenticationToken"]));
            Assert.True(Version.TryParse(parms["ServerVersion"], out _));
            Assert.True(Guid.TryParse(parms["DeviceUuid"], out _));
            Assert.Equal(1, (int)published["Status"]["Code"]);
            var kept = Directory.GetFiles(Path.Combine(dataDir, "received", "enrollment", "DEV-1")).OrderBy(f => f, StringComparer.Ordinal).Select(f => Path.GetFileNameWithoutExtension(f).Split('-').Last());
            Assert.Equal(new[] { "validategroupidentifier", "validatelogincredentials", "createmdminstallurl", "mdminstall", "enroll", "enroll", "createmdminstallurl" }, kept);
        }

        [Fact]
        public async Task QueuedWakeUpIsAnsweredToTheDevicesPoll()
        {
            (await client.PostAsync("/admin/devices/DEV-1/wakeups?command=SYNC", new StringContent(string.Empty))).EnsureSuccessStatusCode();

            var poll = await client.PostAsync("/dranerio?awcmsessionid=0A1B", new StringContent("{\"Id\":\"1\",\"Version\":1,\"SenderType\":\"DEV-1\",\"Synchronous\":true}"));

            var message = Assert.Single(JsonNode.Parse(await poll.Content.ReadAsStringAsync())["Messages"].AsArray());
            Assert.Equal("SYNC", (string)message["Payload"]["Command"]);
            Assert.Empty(Directory.GetFiles(Path.Combine(dataDir, "wakeups", "DEV-1")));
        }

        [Fact]
        public async Task LogChunksAreJoinedOnMergeAndAMissingChunkFailsIt()
        {
            var start = await client.PostAsync("/devicesgateway/devices/D-2/log-transaction", new StringContent("{\"total_blob_size\":6,\"file_extension\":\"zip\"}"));
            var transaction = (string)JsonNode.Parse(await start.Content.ReadAsStringAsync())["transaction_uuid"];
            await client.PutAsync($"/devicesgateway/devices/D-2/log-transaction/{transaction}/chunk/1", new ByteArrayContent(new byte[] { 1, 2, 3 }));
            await client.PutAsync($"/devicesgateway/devices/D-2/log-transaction/{transaction}/chunk/2", new ByteArrayContent(new byte[] { 4, 5 }));

            var tooMany = await client.PostAsync("/devicesgateway/devices/D-2/logs", new StringContent($"{{\"transaction_uuid\":\"{transaction}\",\"filename_with_extension\":\"agent.zip\",\"total_chunks\":3}}"));
            var merged = await client.PostAsync("/devicesgateway/devices/D-2/logs", new StringContent($"{{\"transaction_uuid\":\"{transaction}\",\"filename_with_extension\":\"agent.zip\",\"total_chunks\":2}}"));

            Assert.Equal(HttpStatusCode.BadRequest, tooMany.StatusCode);
            Assert.Equal(HttpStatusCode.OK, merged.StatusCode);
            Assert.Equal(new byte[] { 1, 2, 3, 4, 5 }, File.ReadAllBytes(Path.Combine(dataDir, "received", "logs", "D-2", "agent.zip")));
        }
    }
}
