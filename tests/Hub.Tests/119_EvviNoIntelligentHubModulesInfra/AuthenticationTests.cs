using System.Threading.Tasks;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Enums;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Security;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Security.Models;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Settings;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Hub.Tests.InfraLogic
{
    [Collection(nameof(InfraHost))]
    public class AuthenticationTests
    {
        private const string Tokens = @"{""access_token"":""access-1"",""refresh_token"":""refresh-1"",""expires_in"":3600}";

        [Fact]
        public async Task OneTimeToken_IsExchangedForTokens_ThenTheCatalogContextIsFetched_AndTheUserIsLoggedIn()
        {
            using var server = new LocalServer(r => r.PathAndQuery.StartsWith("/catalog-portal/services/api/authTokens") ? (200, Tokens) : (200, @"{""bramelorToken"":""ucc-2""}"));
            using var host = new InfraHost();
            var vault = Device.SignIn(host, server, userCatalogContext: null);

            var result = await host.Get<IHubServicesAuthService>().GetAccessTokenWithOneTimeToken("ota-1");

            Assert.Equal(AuthenticationRegistrationErrorCodes.None, result);
            Assert.True(host.Get<IAppSettings>().UserLoggedIn);
            var exchange = JObject.Parse(server.Requests[0].Body);
            Assert.Equal("POST", server.Requests[0].Method);
            Assert.Equal("ota-1", (string)exchange["token"]);
            Assert.Equal("udid-1", (string)exchange["deviceUdid"]);
            Assert.Equal("refresh-1", (await vault.GetIdmTokenAsync()).RefreshToken);
            Assert.Equal(@"{""bramelorToken"":""ucc-2""}", await vault.GetUserCatalogContextAsync());
        }

        [Theory]
        [InlineData(200, "{not json", 200, "", AuthenticationRegistrationErrorCodes.AuthServerTokenizationError)]
        [InlineData(500, "", 200, "", AuthenticationRegistrationErrorCodes.UnknownError)]
        [InlineData(200, Tokens, 403, @"{""code"":""authorization.invalid.usermismatch""}", AuthenticationRegistrationErrorCodes.UserMismatch)]
        [InlineData(200, Tokens, 403, @"{""code"":""userContext.invalid""}", AuthenticationRegistrationErrorCodes.InvalidUserCatalogContextToken)]
        public async Task OneTimeToken_Failures_AreReportedByTheirCode(int tokenStatus, string tokenBody, int contextStatus, string contextBody, AuthenticationRegistrationErrorCodes expected)
        {
            using var server = new LocalServer(r => r.PathAndQuery.StartsWith("/catalog-portal/services/api/authTokens") ? (tokenStatus, tokenBody) : (contextStatus, contextBody));
            using var host = new InfraHost();
            Device.SignIn(host, server, userCatalogContext: null);

            var result = await host.Get<IHubServicesAuthService>().GetAccessTokenWithOneTimeToken("ota-1");

            Assert.Equal(expected, result);
            Assert.False(host.Get<IAppSettings>().UserLoggedIn);
        }

        [Fact]
        public async Task LogoutRemovingTheAccount_RemovesTheWebAccount_ClearsTokens_AndKeepsPortalAndEmail()
        {
            var removed = 0;
            using var host = new InfraHost(configure: s => s.AddSingleton(Fake<IWebAccountService>.With((m, a) => Task.FromResult(++removed))));
            var settings = host.Get<IAppSettings>();
            host.Get<IWsEndpoints>().GreenBoxUrl = "https://portal.example";
            settings.Email = "jdoe@example.com";
            var vault = host.Get<IGreenBoxTokenVault>();
            await vault.SetIdmTokenAsync(new IdmToken { AccessToken = "access-1" });
            await vault.SetUserCatalogContextAsync("ucc-1");

            Assert.True(await host.Get<IHubServicesAuthService>().LogoutWithCleanup(isRemoveAccount: true));

            Assert.Equal(1, removed);
            Assert.Null(await vault.GetIdmTokenAsync());
            Assert.Equal(string.Empty, await vault.GetUserCatalogContextAsync());
            Assert.Equal("https://portal.example", host.Get<IWsEndpoints>().GreenBoxUrl);
            Assert.Equal("jdoe@example.com", settings.Email);
        }
    }
}
