using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Intel.Ccs.Client;
using Intel.Ccs.Client.Abstractions;
using Intel.Ccs.Client.Discovery;
using IntelCcsCloud;
using Xunit;

namespace Agent.Tests.IntelCcsClient
{
    // The client keeps its provisioning in the test folder, so these tests run one after another.
    public class IntelClientTests : IDisposable
    {
        private const string ModuleId = "4f1c2a76-9a0e-4a53-b6a4-0d3e1f6a7b21";

        private readonly IntelCcsCloudStandIn cloud = new IntelCcsCloudStandIn("hub-client", "device-user", "s3cret");

        private readonly IClient client = ClientFactory.Create();

        public void Dispose()
        {
            client.UnprovisionAsync().Wait();
            cloud.Dispose();
        }

        private ProvisioningParameters Parameters(string deviceId = "tenant.device.001") => new ProvisioningParameters
        {
            ApiUrl = cloud.BaseUrl,
            ClientId = "hub-client",
            UserName = "device-user",
            Password = "s3cret",
            DeviceId = deviceId
        };

        [Fact]
        public async Task Provision_KeepsTheParameters_UntilUnprovisioned()
        {
            Assert.True(await client.ProvisionAsync(Parameters()));

            var stored = await ClientFactory.Create().GetSystemProvisioningDataAsync();
            Assert.Equal(cloud.BaseUrl, stored.ApiUrl);
            Assert.Equal("tenant.device.001", stored.DeviceId);

            Assert.True(await client.UnprovisionAsync());
            Assert.False(client.IsSystemProvisioned());
        }

        [Fact]
        public async Task Provision_IsRefused_ForAMalformedDeviceIdOrRejectedCredentials()
        {
            Assert.False(await client.ProvisionAsync(Parameters("device-001")));
            Assert.Equal(0, cloud.TokenRequests);

            var wrongPassword = Parameters();
            wrongPassword.Password = "guess";
            Assert.False(await client.ProvisionAsync(wrongPassword));
            Assert.False(client.IsSystemProvisioned());

            var relativeUrl = Parameters();
            relativeUrl.ApiUrl = "api/v2";
            await Assert.ThrowsAsync<UriFormatException>(() => client.ProvisionAsync(relativeUrl));
        }

        [Fact]
        public async Task Execute_SignsInOnce_AndSucceedsWithoutLocalModules()
        {
            Assert.Equal(ExecutionResultType.NotProvisioned, (await client.ExecuteAsync()).Result);

            cloud.EnabledModules.Add(ModuleId);
            await client.ProvisionAsync(Parameters());
            var requestsAfterProvisioning = cloud.TokenRequests;

            Assert.Equal(ExecutionResultType.Success, (await client.ExecuteAsync()).Result);
            Assert.Equal(ExecutionResultType.Success, (await client.ExecuteAsync()).Result);

            // The token of the first execution is kept for the second one.
            Assert.Equal(requestsAfterProvisioning + 1, cloud.TokenRequests);
        }

        [Fact]
        public async Task Execute_Fails_WhenNoModuleIsEnabledOrSignInIsRejected()
        {
            await client.ProvisionAsync(Parameters());
            Assert.Equal(ExecutionResultType.Failure, (await client.ExecuteAsync()).Result);

            cloud.EnabledModules.Add(ModuleId);
            cloud.Password = "changed";
            Assert.Equal(ExecutionResultType.Failure, (await ClientFactory.Create().ExecuteAsync()).Result);
        }

        [Fact]
        public void GetModules_LoadsNoUnsignedAssemblyNorNonAssemblyFile()
        {
            var modules = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Modules");
            Directory.CreateDirectory(modules);
            try
            {
                File.Copy(typeof(IntelClientTests).Assembly.Location, Path.Combine(modules, "Unsigned.Module.dll"), true);
                File.WriteAllText(Path.Combine(modules, "native.dll"), "not an assembly");

                Assert.Empty(client.GetModules());
            }
            finally
            {
                Directory.Delete(modules, true);
            }
        }

        [Fact]
        public async Task Discovery_ReturnsNoJson_WhenTheCollectorLibraryIsAbsent()
        {
            var logger = new ListLogger();
            var discovery = ClientDiscoveryFactory.CreateClient(logger, null);

            Assert.Equal(string.Empty, await discovery.GetJsonAsync());
            Assert.Contains(LogLevel.Error, logger.Levels);
        }

        private sealed class ListLogger : ILogger
        {
            public List<LogLevel> Levels { get; } = new List<LogLevel>();

            public void LogMessage(LogLevel severity, string message, DateTime timestamp, string source = null) => Levels.Add(severity);

            public void LogMessage(LogLevel severity, string message, string source = null) => Levels.Add(severity);

            public void LogException(string message, Exception ex, string source = null) => Levels.Add(LogLevel.Error);
        }
    }
}
