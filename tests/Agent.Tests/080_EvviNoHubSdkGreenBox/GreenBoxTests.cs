using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Agent.Tests.SdkHttp;
using EvviNo.Hub.Sdk.Diagnostics;
using EvviNo.Hub.Sdk.Enums;
using EvviNo.Hub.Sdk.GreenBox.Apis;
using EvviNo.Hub.Sdk.GreenBox.Enums;
using EvviNo.Hub.Sdk.GreenBox.Exceptions;
using EvviNo.Hub.Sdk.GreenBox.Extensions;
using EvviNo.Hub.Sdk.GreenBox.Http.DelegatingHandlers;
using EvviNo.Hub.Sdk.GreenBox.Security;
using EvviNo.Hub.Sdk.GreenBox.Security.Models;
using EvviNo.Hub.Sdk.GreenBox.Services;
using EvviNo.Hub.Sdk.GreenBox.Settings;
using EvviNo.Hub.Sdk.Settings;
using EvviNo.Sdk.Security;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;

namespace Agent.Tests.SdkGreenBox
{
    public class GreenBoxTests
    {
        private readonly MemoryVault store = new MemoryVault();
        private readonly GreenBoxTokenVault vault;
        private readonly GreenBoxEndpoints endpoints = new GreenBoxEndpoints(new MemoryCache()) { GreenBoxUrl = "https://gb.test" };
        private readonly Settings settings = new Settings { DeviceUdid = "udid-1", Idp = "idp-1" };
        private readonly SystemInfo systemInfo = new SystemInfo();

        public GreenBoxTests()
        {
            vault = new GreenBoxTokenVault(NullLogger<GreenBoxTokenVault>.Instance, store);
        }

        private static HttpResponseMessage Reply(HttpStatusCode status, string body) =>
            new HttpResponseMessage(status) { Content = new StringContent(body, Encoding.UTF8, "application/json") };

        private HubServicesAuthenticationApi HubApi(StubHandler handler, Factory factory = null) =>
            new HubServicesAuthenticationApi(NullLogger<HubServicesAuthenticationApi>.Instance, factory ?? new Factory(handler), endpoints, vault, settings, systemInfo);

        [Fact]
        public async Task UserContextCookie_IsStored_AndErrorCodesBecomeTheirExceptions()
        {
            var reply = Reply(HttpStatusCode.OK, "{\"bramelorToken\":\"ctx-1\"}");
            var handler = new StubHandler(_ => reply);
            var factory = new Factory(handler);
            var api = HubApi(handler, factory);

            Assert.Equal("ctx-1", await api.GetUserContextCookie());

            Assert.Equal("ctx-1", await vault.GetUserCatalogContextAsync());
            Assert.Equal("GreenBoxAuth", factory.Names.Single());
            Assert.Equal(HttpMethod.Post, handler.Sent[0].Method);
            Assert.Equal($"https://gb.test/catalog-portal/services/auth/bramelorTokens?idp=idp-1&deviceUdid=udid-1&deviceType={systemInfo.DeviceType}&multihub=true", handler.Sent[0].RequestUri.ToString());
            reply = Reply(HttpStatusCode.Forbidden, "{\"code\":\"authorization.invalid.usermismatch\",\"message\":\"other user\"}");
            await Assert.ThrowsAsync<UserMismatchException>(() => api.GetUserContextCookie());
            reply = Reply(HttpStatusCode.OK, "{\"bramelorToken\":\" \"}");
            await Assert.ThrowsAsync<InvalidUserCatalogContextTokenException>(() => api.GetUserContextCookie());
            Assert.Equal("ctx-1", await vault.GetUserCatalogContextAsync());
        }

        [Fact]
        public async Task RenewAccessToken_StoresTheNewToken_AndARejectedGrantThrows()
        {
            await vault.SetIdmTokenAsync(new IdmToken { AccessToken = "a-1", RefreshToken = "r-1", ExpiresIn = 3600 });
            var reply = Reply(HttpStatusCode.OK, "{\"access_token\":\"a-2\",\"refresh_token\":\"r-2\",\"expires_in\":1800}");
            var handler = new StubHandler(_ => reply);
            var api = HubApi(handler);

            Assert.True(await api.RenewAccessTokenAsync());

            var request = handler.Sent.Single();
            Assert.Equal("https://gb.test/catalog-portal/services/api/authTokens?grant_type=refresh_token", request.RequestUri.ToString());
            Assert.Equal("Bearer r-1", request.Headers.Authorization.ToString());
            var stored = await vault.GetIdmTokenAsync();
            Assert.Equal(("a-2", "r-2", 1800), (stored.AccessToken, stored.RefreshToken, stored.ExpiresIn));
            reply = Reply(HttpStatusCode.InternalServerError, "Service unavailable");
            Assert.False(await api.RenewAccessTokenAsync());
            reply = Reply(HttpStatusCode.BadRequest, "{\"error\":\"invalid_grant\",\"error_description\":\"expired\"}");
            var rejected = await Assert.ThrowsAsync<RefreshTokenInvalidGrantException>(() => api.RenewAccessTokenAsync());
            Assert.Equal("GetRenewAccessToken ~ invalid_grant:expired", rejected.Message);
        }

        [Fact]
        public async Task GetHttpError_TurnsServiceErrorCodesIntoExceptions()
        {
            var logger = NullLogger.Instance;

            var context = await Assert.ThrowsAsync<InvalidUserCatalogContextTokenException>(() => Reply(HttpStatusCode.BadRequest, "{\"code\":\"userContext.invalid\",\"message\":\"stale\"}").GetHttpError(logger));
            Assert.Equal("GetHttpError ~ userContext.invalid:stale", context.Message);
            await Assert.ThrowsAsync<InvalidSuiteTokenException>(() => Reply(HttpStatusCode.BadRequest, "{\"code\":\"suite.token.not.found\"}").GetHttpError(logger));
            await Assert.ThrowsAsync<UserMismatchException>(() => Reply(HttpStatusCode.Forbidden, "{\"code\":\"authorization.invalid.usermismatch\"}").GetHttpError(logger));
            await Assert.ThrowsAsync<InvalidSuiteTokenException>(() => Reply(HttpStatusCode.Unauthorized, "<html/>").GetHttpError(logger));
            await Reply(HttpStatusCode.InternalServerError, "{\"code\":\"server.busy\"}").GetHttpError(logger);
        }

        [Fact]
        public async Task SuiteTokenActivation_ReadsTheOAuthRedirect_AndTellsARejectedTokenApart()
        {
            var reply = new HttpResponseMessage(HttpStatusCode.Redirect);
            reply.Headers.Location = new Uri("awgb://oauth2?code=c-1&activation_code=ac-1");
            var handler = new StubHandler(_ => reply);
            var factory = new Factory(handler);
            var api = new VidmAuthenticationApi(NullLogger<VidmAuthenticationApi>.Instance, factory, endpoints, vault, settings, systemInfo);

            var activation = await api.ActivateWithSuiteToken("suite-1");

            Assert.Equal(("c-1", "ac-1"), (activation.Code, activation.ActivationCode));
            Assert.Equal("GreenBoxNoRedirect", factory.Names[0]);
            Assert.Equal("HZN suite-1", handler.Sent[0].Headers.Authorization.ToString());
            Assert.StartsWith("https://gb.test/SAAS/API/1.0/GET/user/devices/register?user_device=", handler.Sent[0].RequestUri.ToString());
            reply = new HttpResponseMessage(HttpStatusCode.Unauthorized);
            await Assert.ThrowsAsync<InvalidSuiteTokenException>(() => api.ActivateWithSuiteToken("suite-1"));
            reply = new HttpResponseMessage(HttpStatusCode.OK);
            await Assert.ThrowsAsync<VidmAuthenticationException>(() => api.ActivateWithSuiteToken("suite-1"));
        }

        [Fact]
        public async Task TokenValidator_RenewsATokenNearExpiry_AndSendsItAsTheHznCookie()
        {
            await vault.SetIdmTokenAsync(new IdmToken { AccessToken = "a-1", RefreshToken = "r-1", ExpiresIn = 3600, SavedTime = DateTime.Now.AddHours(-1) });
            await vault.SetUserCatalogContextAsync("ctx-1");
            var network = new StubHandler(request => request.Method == HttpMethod.Get
                ? Reply(HttpStatusCode.OK, "{\"access_token\":\"a-2\",\"refresh_token\":\"r-2\",\"expires_in\":3600}")
                : Reply(HttpStatusCode.OK, "{\"bramelorToken\":\"ctx-2\"}"));
            network.InnerHandler = new HttpClientHandler { UseCookies = false };
            var validator = new TokenValidatorService(vault, endpoints, settings, systemInfo, new ApiFactory(HubApi(network)));

            var (token, context) = await validator.ValidateTokensAsync(network);

            Assert.Equal(("a-2", "ctx-2"), (token.AccessToken, context));
            Assert.Equal(new[] { "HZN=a-2" }, network.Sent[1].Headers.GetValues("Cookie"));
            Assert.Equal("a-2", (await vault.GetIdmTokenAsync()).AccessToken);

            // A token far from expiry is handed back as stored, with no call.
            (token, context) = await validator.ValidateTokensAsync(network);
            Assert.Equal(("a-2", "ctx-2"), (token.AccessToken, context));
            Assert.Equal(2, network.Sent.Count);
        }

        [Fact]
        public async Task TokenValidator_RenewsAnEmptyAccessToken_SavedJustNow()
        {
            await vault.SetIdmTokenAsync(new IdmToken { AccessToken = string.Empty, RefreshToken = "r-1", ExpiresIn = 3600, SavedTime = DateTime.Now });
            var network = new StubHandler(request => request.Method == HttpMethod.Get
                ? Reply(HttpStatusCode.OK, "{\"access_token\":\"a-2\",\"refresh_token\":\"r-2\",\"expires_in\":3600}")
                : Reply(HttpStatusCode.OK, "{\"bramelorToken\":\"ctx-2\"}"));
            network.InnerHandler = new HttpClientHandler { UseCookies = false };
            var validator = new TokenValidatorService(vault, endpoints, settings, systemInfo, new ApiFactory(HubApi(network)));

            var (token, _) = await validator.ValidateTokensAsync(network);

            Assert.Equal("a-2", token.AccessToken);
            Assert.Equal("a-2", (await vault.GetIdmTokenAsync()).AccessToken);
        }

        [Fact]
        public async Task VidmRenewal_FormEncodesTheRefreshToken()
        {
            await vault.SetIdmTokenAsync(new IdmToken { AccessToken = "a-1", RefreshToken = "r+1/2==", ExpiresIn = 3600 });
            string body = null;
            var handler = new StubHandler(request =>
            {
                body = request.Content.ReadAsStringAsync().Result;
                return Reply(HttpStatusCode.OK, "{\"access_token\":\"a-2\",\"refresh_token\":\"r-2\",\"expires_in\":1800}");
            });
            var api = new VidmAuthenticationApi(NullLogger<VidmAuthenticationApi>.Instance, new Factory(handler), endpoints, vault, settings, systemInfo);

            Assert.True(await api.RenewAccessTokenAsync());

            Assert.Equal("https://gb.test/SAAS/auth/oauthtoken", handler.Sent.Single().RequestUri.ToString());
            Assert.Equal("grant_type=refresh_token&refresh_token=r%2B1%2F2%3D%3D", body);
        }

        [Fact]
        public async Task GreenBoxHandler_SendsTheHubUserAgent_PreferringTheStoredOne()
        {
            var network = new StubHandler(_ => new HttpResponseMessage(HttpStatusCode.OK));
            var client = new HttpClient(new GreenBoxDelegatingHandler(network, systemInfo, settings));
            var request = new HttpRequestMessage(HttpMethod.Get, "https://gb.test/");
            request.Headers.TryAddWithoutValidation("User-Agent", "caller/1");

            await client.SendAsync(request);
            settings.UserAgent = "hub/2";
            await client.GetAsync("https://gb.test/");

            var suffix = $" (HubApp) ({systemInfo.OsName} {systemInfo.OsVersion}; {systemInfo.DeviceFamily}; nativenav;)";
            Assert.Equal("awjade/9.4" + suffix, string.Join(" ", network.Sent[0].Headers.GetValues("User-Agent")));
            Assert.Equal("hub/2" + suffix, string.Join(" ", network.Sent[1].Headers.GetValues("User-Agent")));
        }

        private class Factory : IHttpClientFactory
        {
            private readonly HttpMessageHandler handler;

            public Factory(HttpMessageHandler handler) => this.handler = handler;

            public List<string> Names { get; } = new List<string>();

            public HttpClient CreateClient(string name)
            {
                Names.Add(name);
                return new HttpClient(handler, false);
            }
        }

        private class ApiFactory : IAuthenticationApiFactory
        {
            private readonly IAuthenticationApi api;

            public ApiFactory(IAuthenticationApi api) => this.api = api;

            public IAuthenticationApi GetAuthenticationApi() => api;
        }

        private class MemoryVault : ITokenVault
        {
            private readonly Dictionary<string, string> values = new Dictionary<string, string>();

            public Task<string> GetAsync(string key) => Task.FromResult(values.TryGetValue(key, out var value) ? value : string.Empty);

            public Task<bool> InsertAsync(string key, string value) => UpdateAsync(key, value);

            public Task<bool> RemoveAsync(string key) => Task.FromResult(values.Remove(key));

            public Task<bool> UpdateAsync(string key, string value)
            {
                values[key] = value;
                return Task.FromResult(true);
            }
        }

        private class MemoryCache : ISettingsCache
        {
            private readonly Dictionary<string, object> values = new Dictionary<string, object>();

            public void Delete(string key) => values.Remove(key);

            public T Get<T>(string key) => values.TryGetValue(key, out var value) ? (T)value : default;

            public void Set<T>(string key, T value) => values[key] = value;
        }

        private class Settings : IGreenBoxSettings
        {
            public AuthenticationProvider AuthenticationProvider { get; set; }

            public string Idp { get; set; }

            public string DeviceUdid { get; set; }

            public string MdmUdid { get; set; }

            public string Udid => MdmUdid ?? DeviceUdid;

            public AuthenticationSource AuthenticationSource { get; set; }

            public string BundleId => "com.test.hub";

            public string XsrfToken { get; set; }

            public string UserAgent { get; set; }
        }
    }
}
