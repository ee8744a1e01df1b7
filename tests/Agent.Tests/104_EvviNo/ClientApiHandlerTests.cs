using System;
using System.Collections.Generic;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Security.Claims;
using System.Text;
using System.Threading.Tasks;
using EvviNo.Hub.HubApi;
using Core.Business;
using Core.Model;
using Core.Provider;
using EvviNo.Hub.HubApi.Enrollment;
using EvviNo.Hub.HubApi.Hmac;
using EvviNo.Hub.Win32Agent.ClientApi.Handlers;
using EvviNo.Hub.Win32Agent.ClientApi.Handlers.HubConfiguration;
using EvviNo.Hub.Win32Agent.ClientApi.Handlers.SFD;
using EvviNo.Hub.Sdk.ClientPlatform.Api;
using EvviNo.Hub.Win32Agent.Business.RootOfTrust;
using EvviNo.Hub.Win32Agent.ClientApi.Handlers.Application;
using EvviNo.Hub.Win32Agent.ClientApi.Handlers.Hmac;
using EvviNo.Hub.Win32Agent.ClientApi.Handlers.RootOfTrust;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.IdentityModel.Tokens;
using VELVEREN.Win32.Unified.GoogleEv;
using VELVEREN.Win32.Unified.Handlers;
using VELVEREN.Win32.Unified.Helper;
using VELVEREN.Win32.Unified.Hub.EnrollmentMode;
using VELVEREN.Win32.Utilities;
using VELVEREN.Win32.Utilities.Extensions;
using VELVEREN.Win32.Utilities.Hub;
using VELVEREN.Win32.Utilities.RegistrationStatus;
using VELVEREN.Win32.Unified.Rest;
using VELVEREN.Win32.Utilities.DeviceCapability;
using VELVEREN.Win32.Utilities.FeatureHelper;
using VELVEREN.Win32.Utilities.GenericHelper;
using Xunit;

namespace Agent.Tests.ClientApi
{
    /// <summary>
    /// The agent's client API handlers answering the Hub clients' requests; the agent services they ask
    /// are stand-ins that answer by method name.
    /// </summary>
    public class ClientApiHandlerTests
    {
        private static readonly SymmetricSecurityKey SigningKey = new SymmetricSecurityKey(Encoding.UTF8.GetBytes("a signing key of thirty-two bytes!!"));

        [Fact]
        public async Task AppCatalogRequestIsAnsweredWithTheManagedApps()
        {
            var apps = new[] { new ManagedAppDetails { BuildPackageVersion = "{PC-1}", Name = "Editor", PushMode = "Auto" } };
            var handler = new ApplicationCatalogHandler(Fake<IUnifiedHelper>.Create(("GetManagedAppCatalogAsync", Task.FromResult<IEnumerable<ManagedAppDetails>>(apps))), NullLogger<ApplicationCatalogHandler>.Instance);

            var (status, response) = await handler.HandlerAsync("m1");

            Assert.Equal(MessageStatus.Success, status);
            var app = Assert.Single(response.Applications_);
            Assert.Equal(("{PC-1}", "Editor", "Auto"), (app.ProductCode, app.Name, app.PushMode));
        }

        private static HubHmacRequestHandler HmacHandler(bool featureOn = true, bool enrolled = true, Func<HttpResponseMessage> server = null) => new HubHmacRequestHandler(
            NullLogger<HubHmacRequestHandler>.Instance,
            Fake<IUemSecureRestClient>.Create(("PostAsJsonAsync", (Func<object>)(() => Task.FromResult(server())))),
            Fake<IUnifiedHelper>.Create(("GetAgentInitializedAsync", Task.FromResult(enrolled)), ("GetDeviceUdidAsync", Task.FromResult("UDID1"))),
            Fake<IHelper>.Create(("GetServerName", "uem.example")),
            Fake<IDeviceCapabilityHelper>.Create(("GetCapabilitiesAsync", Task.FromResult(new byte[] { 1 }))),
            Fake<IFeatureHelper>.Create(("GetFeatureKeyValue", featureOn)));

        [Fact]
        public async Task HmacRequestIsAnsweredWithTheServersChildToken()
        {
            var handler = HmacHandler(server: () => new HttpResponseMessage(HttpStatusCode.OK) { Content = new StringContent("{\"AWHMACKey\":\"child-token\"}", Encoding.UTF8, "application/json") });

            var response = await handler.HandleHmacRequest("m1", new HmacRequest { RequestorAppId = "com.example.app" });

            Assert.Equal(HmacResponseStatusCode.Success, response.StatusCode);
            Assert.Equal("child-token", response.Token);
        }

        [Fact]
        public async Task HmacRequestIsRefusedWithTheReason()
        {
            var ok = (Func<HttpResponseMessage>)(() => new HttpResponseMessage(HttpStatusCode.OK) { Content = new StringContent("{}") });
            var request = new HmacRequest { RequestorAppId = "com.example.app" };

            Assert.Equal(HmacResponseStatusCode.Unsupported, (await HmacHandler(featureOn: false, server: ok).HandleHmacRequest("m", request)).StatusCode);
            Assert.Equal(HmacResponseStatusCode.Unsupported, (await HmacHandler(server: ok).HandleHmacRequest("m", new HmacRequest())).StatusCode);
            Assert.Equal(HmacResponseStatusCode.AgentNotInitialized, (await HmacHandler(enrolled: false, server: ok).HandleHmacRequest("m", request)).StatusCode);
            Assert.Equal(HmacResponseStatusCode.ServerError, (await HmacHandler(server: () => new HttpResponseMessage(HttpStatusCode.InternalServerError)).HandleHmacRequest("m", request)).StatusCode);
            Assert.Equal(HmacResponseStatusCode.DestinationUnreachable, (await HmacHandler(server: () => throw new TaskCanceledException()).HandleHmacRequest("m", request)).StatusCode);
            Assert.Equal(HmacResponseStatusCode.UnknownError, (await HmacHandler(server: ok).HandleHmacRequest("m", request)).StatusCode);
        }

        [Fact]
        public async Task RootOfTrustConfigIsAnsweredPerResourceType()
        {
            var helper = Fake<IRootOfTrustHelper>.Create(("IsRootOfTrustEnabledAsync", (Func<object[], object>)(args => Task.FromResult((EntityResourceType)args[0] == EntityResourceType.Script))));
            var handler = new RotConfigHandler(helper, NullLogger<RotConfigHandler>.Instance);

            var (status, script) = await handler.HandlerAsync("m", new RootOfTrustConfig { ResourceType = EntityResourceType.Script });
            var (_, other) = await handler.HandlerAsync("m", new RootOfTrustConfig { ResourceType = EntityResourceType.Application });

            Assert.Equal(MessageStatus.Ok, status);
            Assert.True(script.IsEnabled);
            Assert.False(other.IsEnabled);
        }

        private static TokenPayloadValidator Validator(bool rootOfTrust = true) => new TokenPayloadValidator(
            Fake<IRootOfTrustHelper>.Create(("IsRootOfTrustEnabledAsync", Task.FromResult(rootOfTrust))),
            Fake<IJwksConfigHandler>.Create(("FetchAndCacheSigningKeysAsync", Task.FromResult<IReadOnlyList<SecurityKey>>(new[] { SigningKey }))),
            NullLogger<TokenPayloadValidator>.Instance);

        private static string Token(SecurityKey key, DateTime expires)
        {
            var jwt = new JwtSecurityTokenHandler().WriteToken(new JwtSecurityToken(
                claims: new[] { new Claim("resource", "script-1") },
                notBefore: expires.AddHours(-2),
                expires: expires,
                signingCredentials: new SigningCredentials(key, SecurityAlgorithms.HmacSha256)));
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(jwt));
        }

        private static async Task<ValidateTokenPayload> ValidateAsync(TokenPayloadValidator validator, string token) =>
            (await validator.HandlerAsync("m", new ValidateTokenPayload { ResourceType = EntityResourceType.Script, Token = token })).Item2;

        [Fact]
        public async Task SignedTokenIsValidatedWithItsClaims()
        {
            var response = await ValidateAsync(Validator(), Token(SigningKey, DateTime.UtcNow.AddHours(1)));

            Assert.Equal(TokenValidStatus.Valid, response.TokenValidStatus);
            Assert.Equal("script-1", response.ClaimInfo["resource"]);
        }

        [Fact]
        public async Task TokenIsRejectedWithTheReason()
        {
            var otherKey = new SymmetricSecurityKey(Encoding.UTF8.GetBytes("another signing key of 32 bytes!!!"));

            Assert.Equal(TokenValidStatus.RootOfTrustDisabled, (await ValidateAsync(Validator(rootOfTrust: false), Token(SigningKey, DateTime.UtcNow.AddHours(1)))).TokenValidStatus);
            Assert.Equal(TokenValidStatus.Missing, (await ValidateAsync(Validator(), " ")).TokenValidStatus);
            Assert.Equal(TokenValidStatus.InvalidFormat, (await ValidateAsync(Validator(), "not base64!")).TokenValidStatus);
            Assert.Equal(TokenValidStatus.InvalidFormat, (await ValidateAsync(Validator(), Convert.ToBase64String(Encoding.UTF8.GetBytes("plain text")))).TokenValidStatus);
            Assert.Equal(TokenValidStatus.Expired, (await ValidateAsync(Validator(), Token(SigningKey, DateTime.UtcNow.AddHours(-1)))).TokenValidStatus);
            Assert.Equal(TokenValidStatus.SignatureInvalid, (await ValidateAsync(Validator(), Token(otherKey, DateTime.UtcNow.AddHours(1)))).TokenValidStatus);
        }

        /// <summary>Agent settings answered from <paramref name="values"/>; saved ones are added to it.</summary>
        private static T SettingsFrom<T>(Dictionary<string, string> values) => Fake<T>.Create(
            ("GetSettingsAsync", (Func<object[], object>)(args => Task.FromResult(values.TryGetValue((string)args[0], out var v) ? new AgentSettingModel { Key = (string)args[0], Value = v } : null))),
            ("SaveAgentSettingAsync", (Func<object[], object>)(args => { var m = (AgentSettingModel)args[0]; values[m.Key] = m.Value; return Task.FromResult(true); })));

        private static DeviceStatusHandler DeviceStatus(Dictionary<string, string> values, List<string> refreshed) => new DeviceStatusHandler(
            Fake<IHandleRegistrationStatus>.Create(("IsAgentInitializedAsync", Task.FromResult(true)), ("IsStagingUserAsync", Task.FromResult(false))),
            SettingsFrom<IAgentSettingsProvider>(values),
            Fake<IProvideHubServiceTenantInfo>.Create(("GetTenantUrlFromDBAsync", Task.FromResult("https://tenant.example"))),
            Fake<IUnifiedHandler>.Create(("FetchDeviceUdidAsync", Task.FromResult("UDID1"))),
            Fake<IHandleEnrollmentMode>.Create(("RefreshVidmConfigurationAsync", (Func<object>)(() => { refreshed.Add("vidm"); values["IsVidmConfigured"] = "true"; values["IsGreenBoxCatalogEnabled"] = "true"; return Task.CompletedTask; }))),
            NullLogger<DeviceStatusHandler>.Instance);

        [Fact]
        public async Task DeviceStatusRequestIsAnsweredFromTheAgentState()
        {
            var refreshed = new List<string>();
            var values = new Dictionary<string, string> { ["IsVidmConfigured"] = "true", ["IsGreenBoxCatalogEnabled"] = "false", ["UseHubServicesFeaturesInHub"] = "false" };

            var (status, response) = await DeviceStatus(values, refreshed).HandlerAsync("m");

            Assert.Equal(MessageStatus.Success, status);
            Assert.Equal((true, false, "UDID1", true, false, "https://tenant.example"), (response.IsDeviceEnrolled, response.IsStagingUser, response.Udid, response.IsVidmConfigured, response.IsGreenboxCatalogEnabled, response.TenantUrl));
            Assert.False(response.UseHubServicesFeature);
            Assert.Equal(ToggleValueType.ContextDisabled, response.HubServices);
            Assert.Empty(refreshed);
        }

        [Fact]
        public async Task MissingIdentitySettingsAreRefreshedAndHubServicesDefaultOn()
        {
            var refreshed = new List<string>();

            var (_, response) = await DeviceStatus(new Dictionary<string, string>(), refreshed).HandlerAsync("m");

            Assert.Equal(new[] { "vidm" }, refreshed);
            Assert.True(response.IsVidmConfigured);
            Assert.True(response.UseHubServicesFeature);
            Assert.Equal(ToggleValueType.NotReceived, response.HubServices);
        }

        private static HubConfigurationDataHandler HubConfiguration(Dictionary<string, string> values, bool enrolled, Func<HttpResponseMessage> server) => new HubConfigurationDataHandler(
            Fake<IHelper>.Create(("GetServerName", "uem.example")),
            Fake<IUemSecureRestClient>.Create(("GetAsync", (Func<object>)(() => Task.FromResult(server())))),
            Fake<IUnifiedHandler>.Create(("FetchDeviceUdidAsync", Task.FromResult("UDID1"))),
            Fake<IHandleRegistrationStatus>.Create(("IsAgentInitializedAsync", Task.FromResult(enrolled))),
            SettingsFrom<IAgentSettingBusiness>(values),
            NullLogger<HubConfigurationDataHandler>.Instance);

        [Fact]
        public async Task HubConfigurationCarriesTheHubServicesOtaOrTheIdentityServer()
        {
            var ota = (Func<HttpResponseMessage>)(() => new HttpResponseMessage(HttpStatusCode.OK) { Content = new StringContent("{\"token\":\"ota-1\"}", Encoding.UTF8, "application/json") });

            var (hubStatus, hub) = await HubConfiguration(new Dictionary<string, string> { ["GBServerUrl"] = "https://gb.example" }, true, ota).HandlerAsync("m");
            var (_, vidm) = await HubConfiguration(new Dictionary<string, string> { ["IsVidmConfigured"] = "true", ["vIDMServerUrl"] = "https://idm.example" }, true, ota).HandlerAsync("m");
            var (_, notEnrolled) = await HubConfiguration(new Dictionary<string, string> { ["GBServerUrl"] = "https://gb.example" }, false, ota).HandlerAsync("m");

            Assert.Equal(MessageStatus.Success, hubStatus);
            Assert.Equal(("ota-1", "https://gb.example"), (hub.GbConfig.Ota, hub.GbConfig.ServerUrl));
            Assert.Equal("https://idm.example", vidm.VidmConfig.ServerUrl);
            Assert.Null(vidm.GbConfig);
            Assert.Equal("UDID1", notEnrolled.Udid);
            Assert.Null(notEnrolled.GbConfig);
        }

        [Fact]
        public async Task HubConfigurationFailsWhenTheServerGivesNoOta()
        {
            var calls = 0;
            var (status, _) = await HubConfiguration(new Dictionary<string, string> { ["GBServerUrl"] = "https://gb.example" }, true, () => { calls++; return new HttpResponseMessage(HttpStatusCode.OK) { Content = new StringContent("{}") }; }).HandlerAsync("m");

            Assert.Equal(MessageStatus.Failure, status);
            Assert.Equal(3, calls);
        }

        [Fact]
        public async Task GdprRequestIsAnsweredForTheActiveUser()
        {
            const string sid = "S-1-5-21-1";
            var values = new Dictionary<string, string> { ["ShowPrivacyScreen"] = "true", ["CollectAnalytics"] = "false", ["PrivacyLink"] = "https://privacy.example", ["IsPrivacyAccepted".GetConcatenateCompositeKey(sid)] = "true" };
            var handler = new GDPRDataHandler(SettingsFrom<IAgentSettingBusiness>(values), Fake<IUserMapProvider>.Create(("GetActiveUserSidAsync", Task.FromResult(sid))), NullLogger<GDPRDataHandler>.Instance);

            var (status, response) = await handler.HandlerAsync("m");

            Assert.Equal(MessageStatus.Ok, status);
            Assert.Equal((true, false, "https://privacy.example", true, false), (response.ShowPrivacyPage, response.ShowAnalyticsPage, response.PrivacyLink, response.IsPrivacyAccepted, response.IsCollectAnalyticsAllowed));
        }

        [Fact]
        public async Task ConditionalAccessRequestSyncsGoogleAndResetsTheFlag()
        {
            var values = new Dictionary<string, string> { ["GoogleConditionalAccessEnabled"] = "true" };
            var forced = new List<bool>();
            var handler = new ConditionalAccessHandler(Fake<IHandleGoogleEvIntegration>.Create(("SyncGoogleEvResourceIdsAsync", (Func<object[], object>)(args => { forced.Add((bool)args[0]); return Task.FromResult(true); }))), NullLogger<ConditionalAccessHandler>.Instance, SettingsFrom<IAgentSettingBusiness>(values));

            var (status, response) = await handler.HandlerAsync("m");

            Assert.Equal(MessageStatus.Ok, status);
            Assert.True(response.SyncGoogle);
            Assert.Equal(new[] { true }, forced);
            Assert.Equal(string.Empty, values["GoogleConditionalAccessEnabled"]);
        }

        [Fact]
        public async Task SfdVersionRequestIsAnsweredWithTheInstalledVersionOrNone()
        {
            var installed = new SfdVersionRequestHandler(NullLogger<SfdVersionRequestHandler>.Instance, Fake<ISfdUtility>.Create(("GetInstalledSfdVersionAsync", Task.FromResult(new Version(24, 1, 2, 3)))));
            var failing = new SfdVersionRequestHandler(NullLogger<SfdVersionRequestHandler>.Instance, Fake<ISfdUtility>.Create(("GetInstalledSfdVersionAsync", (Func<object>)(() => throw new InvalidOperationException()))));

            Assert.Equal((MessageStatus.Ok, "24.1.2.3"), await installed.HandleSfdVersionRequestAsync("m", "RequestSfdVersion", null));
            Assert.Equal((MessageStatus.Ok, "0.0.0.0"), await failing.HandleSfdVersionRequestAsync("m", "RequestSfdVersion", null));
        }

        /// <summary>
        /// A stand-in for an agent service interface: a method named in the answers returns its answer (a
        /// function of the arguments, or of none, is called); any other returns an empty result.
        /// </summary>
        private sealed class Fake<T> : RealProxy
        {
            private readonly Dictionary<string, object> answers;

            private Fake(Dictionary<string, object> answers)
                : base(typeof(T))
            {
                this.answers = answers;
            }

            public static T Create(params (string Method, object Answer)[] answers) =>
                (T)new Fake<T>(answers.ToDictionary(a => a.Method, a => a.Answer)).GetTransparentProxy();

            public override IMessage Invoke(IMessage message)
            {
                var call = (IMethodCallMessage)message;
                var method = (MethodInfo)call.MethodBase;
                try
                {
                    object result;
                    if (answers.TryGetValue(method.Name, out var answer))
                    {
                        result = answer is Func<object[], object> withArgs ? withArgs(call.Args) : answer is Func<object> func ? func() : answer;
                    }
                    else
                    {
                        result = Empty(method.ReturnType);
                    }

                    return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
                }
                catch (Exception ex)
                {
                    return new ReturnMessage(ex, call);
                }
            }

            private static object Empty(Type type)
            {
                if (type == typeof(void))
                {
                    return null;
                }

                if (type == typeof(Task))
                {
                    return Task.CompletedTask;
                }

                if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Task<>))
                {
                    var inner = type.GetGenericArguments()[0];
                    return typeof(Task).GetMethod(nameof(Task.FromResult)).MakeGenericMethod(inner).Invoke(null, new[] { inner.IsValueType ? Activator.CreateInstance(inner) : null });
                }

                return type.IsValueType ? Activator.CreateInstance(type) : null;
            }
        }
    }
}
