using System;
using System.Text;
using System.Threading.Tasks;
using EvviNo.Hub.HubApi.Apps;
using EvviNo.Hub.Sdk.ClientPlatform.Api;
using EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Enums;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Extensions;
using EvviNo.IntelligentHub.Modules.Infra.Contract.HubClientPlatformCommunication.Extensions;
using EvviNo.IntelligentHub.Modules.Infra.Contract.HubClientPlatformCommunication.Models;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Models;
using EvviNo.IntelligentHub.Storage.Contract.Enums;
using Newtonsoft.Json;
using Xunit;

namespace Hub.Tests.InfraContract
{
    public class ContractPayloadTests
    {
        [Fact]
        public void EntitlementPayload_BindsLinksPendingEulaAndEmbeddedLists()
        {
            const string json = @"{ ""_embedded"": { ""entitlements"": [ {
                ""appId"": ""a1"", ""name"": ""App"", ""size"": 5000000000,
                ""_links"": { ""icon"": { ""href"": ""https://h/icon"" }, ""launch"": { ""href"": ""https://h/launch"" } },
                ""pendingEULA"": { ""eulaUUID"": ""e-1"" } } ] } }";

            var entitlement = JsonConvert.DeserializeObject<EntitlementRootobject>(json)._embedded.entitlements[0];

            Assert.Equal(5000000000L, entitlement.size);
            Assert.Equal("https://h/icon", entitlement._links.icon.href);
            Assert.Equal("https://h/launch", entitlement._links.launch.href);
            Assert.Null(entitlement._links.install);
            Assert.Equal("e-1", entitlement.pendingEULA.eulaUUID);
        }

        [Fact]
        public void TenantCustomization_ChangeStatusComparesTrackedFieldsOfBothLevels()
        {
            var original = JsonConvert.DeserializeObject<FeatureCustomizationResponse>(
                @"{ ""customTabPosition"": ""RIGHT"", ""customTabUrl"": ""https://h"", ""appRatingEnabled"": true }");
            var same = JsonConvert.DeserializeObject<FeatureCustomizationResponse>(JsonConvert.SerializeObject(original));

            Assert.Equal(CustomTabPosition.RIGHT, original.CustomTabPosition);
            Assert.False(new TenantCustomizationChangeStatus(original, same).TenantCustomizationChanged());

            same.CustomTabUrl = "HTTPS://h";
            var status = new TenantCustomizationChangeStatus(original, same);
            Assert.True(status.CustomTabUrlChanged);
            Assert.True(status.TenantCustomizationChanged());

            Assert.True(new TenantCustomizationChangeStatus(null, original).TenantCustomizationChanged());
        }

        [Fact]
        public void JsonWebToken_LoadsThePayloadSegmentAndItsContextClaim()
        {
            var payload = JsonConvert.SerializeObject(new
            {
                did = "jdoe-1234",
                eml = "jdoe@example.com",
                exp = 1700000000,
                ctx = "[{\"mtd\":\"pwd\",\"iat\":1,\"id\":7}]",
            });
            var segment = Convert.ToBase64String(Encoding.UTF8.GetBytes(payload)).TrimEnd('=').Replace('+', '-').Replace('/', '_');

            var token = new JsonWebToken();
            token.Load("header." + segment + ".signature");

            Assert.Equal("jdoe", token.UserName);
            Assert.Equal("jdoe@example.com", token.Email);
            Assert.Equal(1700000000, token.Expiration);
            Assert.Equal(7, Assert.Single(token.CtxItems).Id);
        }

        [Fact]
        public void AppSize_StepsThroughUnitsBy1024()
        {
            Assert.Equal(Tuple.Create(0f, "bytes"), 1023L.GetAppSize());
            Assert.Equal(Tuple.Create(1.5f, "MB"), 1572864L.GetAppSize());
            Assert.Equal(Tuple.Create(2048f, "GB"), (2048L * 1024 * 1024 * 1024).GetAppSize());
        }

        [Fact]
        public void InstallOperation_ShowsItsProgress()
        {
            var queued = new DeploymentOperation { Action = OperationType.OperationInstall, State = OperationStateType.OperationQueued, Status = new DeploymentStatus() };
            var downloading = new DeploymentOperation
            {
                Action = OperationType.OperationInstall,
                State = OperationStateType.OperationDownloading,
                Status = new DeploymentStatus { DeploymentState = DeploymentStateType.DeploymentQueued, Download = DownloadState.Downloading },
            };

            Assert.Equal(ApplicationInstallStatus.Queued, queued.GetStatus(false));
            Assert.Equal(ApplicationInstallStatus.Downloading, downloading.GetStatus(false));
        }

        [Fact]
        public void InstallOperation_ReachesTheCatalogAsActivatedOnlyOnceInstalled()
        {
            var installing = new DeploymentOperation
            {
                Action = OperationType.OperationInstall,
                State = OperationStateType.Running,
                Status = new DeploymentStatus { DeploymentState = DeploymentStateType.DeploymentInProgress, Execution = DeploymentExecutionState.Started },
            };
            var installed = new DeploymentOperation
            {
                Action = OperationType.OperationInstall,
                State = OperationStateType.OperationCompleted,
                Status = new DeploymentStatus { DeploymentState = DeploymentStateType.DeploymentSucceeded },
            };

            Assert.Equal("ACTIVATION_IN_PROGRESS", installing.GetStatus(false).ToGBAppInstallStatus());
            Assert.Equal("ACTIVATED", installed.GetStatus(true).ToGBAppInstallStatus());
        }

        [Fact]
        public void HubMessage_TryGetRequestReadsTheContent_AndTreatsDefaultAsAbsent()
        {
            var message = new HubMessage { Content = "enroll".ToHubData() };
            Assert.True(message.TryGetRequest(out string request));
            Assert.Equal("enroll", request);

            Assert.False(new HubMessage().TryGetRequest(out string _));
            Assert.False(new HubMessage { Content = 0.ToHubData() }.TryGetRequest(out int _));
        }

        [Fact]
        public async Task ResponseRecord_AResponseStoredBeforeTheWaitBegins_EndsTheWait()
        {
            var record = new ResponseRecord<string>("request-1");
            record.UpdateResponse("done");

            Assert.True(await record.WaitForResponse().WaitAsync(TimeSpan.FromSeconds(10)));
            Assert.Equal("done", record.Response);
        }
    }
}
