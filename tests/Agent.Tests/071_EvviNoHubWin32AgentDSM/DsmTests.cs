using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using AutoMapper;
using AgentSettingModel = Core.Model.AgentSettingModel;
using Core.Provider;
using EvviNo.Hub.DeviceManagementResources.Scripts.ScriptExecutor;
using EvviNo.Hub.Logging;
using EvviNo.Hub.Win32Agent.Common.Rest;
using EvviNo.Hub.Win32Agent.DSM.ActionAdapters.ScriptAdapters;
using EvviNo.Hub.Win32Agent.DSM.DI;
using EvviNo.Hub.Win32Agent.DSM.Override;
using LanvaRen.UEM.DesiredStateManagement.Entity;
using LanvaRen.UEM.DesiredStateManagement.Entity.DeviceState;
using LanvaRen.UEM.DesiredStateManagement.Entity.Overrides;
using LanvaRen.UEM.DesiredStateManagement.Entity.OverrideSync;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using Newtonsoft.Json;
using VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions;
using VELVEREN.Win32.Agent.Entity.Script;
using VELVEREN.Win32.Unified.Rest;
using VELVEREN.Win32.Utilities.GenericHelper;
using Xunit;
using V1 = LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V1;
using V2 = LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2;

namespace Agent.Tests.Dsm
{
    public class DsmTests
    {
        private const string DesiredStateV2 = @"{
  ""token"": ""t"",
  ""resources"": [ { ""resource_uuid"": ""11111111-1111-1111-1111-111111111111"", ""resource_type"": ""SCRIPTS"", ""properties"": { ""name"": ""s"" } } ],
  ""resource_actions"": [ { ""action_uuid"": ""11111111-1111-1111-1111-111111111111"", ""resource_type"": ""SCRIPTS"", ""action_type"": ""INSTALL"", ""properties"": { ""timeout"": ""60"" } } ],
  ""overrides"": [ { ""resource_type"": ""APPS"", ""action_type"": ""INSTALL"", ""override_type"": ""PERMANENT"", ""override_status"": ""PENDING"",
                    ""resource_identifier"": { ""type"": ""BUNDLE_IDENTIFIER"", ""value"": ""com.app"" } } ]
}";

        static DsmTests() => Log.Logger = NullLogger.Instance;

        private static IMapper DsmMapper()
            => new ServiceCollection().AddDsmServiceCollectionExtensions().BuildServiceProvider().GetRequiredService<IMapper>();

        [Fact]
        public async Task DesiredStateFromServer_IsMappedAndItsScriptActionAppliedWithStatus()
        {
            var document = new JsonSerializer().Deserialize<V2.ResourcesMetaDataResponseV2Model>(new JsonTextReader(new StringReader(DesiredStateV2)));
            var desiredState = DsmMapper().Map<ResourcesResponse>(document);

            var resource = Assert.Single(desiredState.Resources);
            Assert.Equal(ResourceType.SCRIPTS, resource.Type);
            var action = Assert.Single(desiredState.ResourceActions);
            Assert.Equal(("INSTALL", ResourceType.SCRIPTS), (action.Action, action.Type));
            var overrideModel = Assert.Single(desiredState.Overrides);
            Assert.Equal((OverrideType.PERMANENT, ResourceType.APPS), (overrideModel.OverrideType, overrideModel.ResourceType));
            Assert.Equal((ResourceIdentifierType?)ResourceIdentifierType.BUNDLE_IDENTIFIER, overrideModel.ResourceIdentifier.Type);

            var scripts = new FakeScriptExecutor(ExecutionStatus.Success);
            var results = await new ScriptActionExecutor(scripts, NullLogger<ScriptActionExecutor>.Instance)
                .ExecuteAsync(desiredState.ResourceActions, Guid.NewGuid(), Guid.NewGuid(), new Dictionary<string, string>());

            Assert.Equal(resource.Uuid, Assert.Single(scripts.Executed));
            var result = Assert.Single(results);
            Assert.True(result.IsSuccessful);
            Assert.Equal(ResourceActionStatus.SUCCESS, result.ActionStatus);
        }

        [Theory]
        [InlineData(ExecutionStatus.ExecutionBlocked, ResourceActionStatus.BLOCKED)]
        [InlineData(ExecutionStatus.Unknown, ResourceActionStatus.FAILED)]
        public async Task ScriptNotRun_IsReportedAsNotSuccessful(ExecutionStatus status, ResourceActionStatus expected)
        {
            var action = new ResourceAction(string.Empty) { ResourceUuid = Guid.NewGuid(), Type = ResourceType.SCRIPTS, Action = "INSTALL", Properties = { ["timeout"] = "60" } };
            var result = Assert.Single(await new ScriptActionExecutor(new FakeScriptExecutor(status), NullLogger<ScriptActionExecutor>.Instance)
                .ExecuteAsync(new[] { action }, Guid.NewGuid(), Guid.NewGuid(), new Dictionary<string, string>()));

            Assert.False(result.IsSuccessful);
            Assert.Equal(expected, result.ActionStatus);
        }

        [Fact]
        public async Task OverrideSync_PostsBatchAndReadsResponseOrServerErrorCode()
        {
            var rest = new FakeRestClient(HttpStatusCode.OK, @"{""sync_token"":""next"",""failed_count"":0}");
            var client = new OverrideSyncApiClient(rest, (IHelper)new ServerNameHelper().GetTransparentProxy());
            var user = Guid.NewGuid();
            var device = Guid.NewGuid();

            var (status, response, _) = await client.PostOverrideSyncAsync(user, device, new OverrideSyncRequest { BatchNo = 1, BatchCount = 1, Overrides = new List<OverrideSyncItem>() }, CancellationToken.None);

            Assert.Equal(200, status);
            Assert.Equal("next", response.SyncToken);
            Assert.Equal($"https://uem.test/devicesgateway/users/{user}/devices/{device}/override-sync", rest.LastUrl);
            Assert.Contains("\"batch_no\":1", rest.LastBody);

            rest.Answer = (HttpStatusCode)422;
            rest.Body = @"{""code"":2116,""message"":""full sync""}";
            var (rejected, noResponse, errorCode) = await client.PostOverrideSyncAsync(user, device, new OverrideSyncRequest(), CancellationToken.None);
            Assert.Equal((422, (OverrideSyncResponse)null, (int?)2116), (rejected, noResponse, errorCode));
        }

        [Fact]
        public async Task OverrideSyncCheckpoint_IsKeptPerDeviceAndUser()
        {
            var store = new OverrideSyncLocalCheckpointStore(new FakeAgentSettings());
            var device = Guid.NewGuid();
            var user = Guid.NewGuid();

            Assert.Null(await store.GetCheckpointAsync(device, user, CancellationToken.None));
            await store.SaveCheckpointAsync(device, user, "{\"1\":\"h\"}", CancellationToken.None);

            Assert.Equal("{\"1\":\"h\"}", await store.GetCheckpointAsync(device, user, CancellationToken.None));
            Assert.Null(await store.GetCheckpointAsync(device, Guid.NewGuid(), CancellationToken.None));
        }

        [Fact]
        public void OlderServerDocuments_MapTheirOverrideTypesAndActions()
        {
            var mapper = DsmMapper();
            var v1 = mapper.Map<ResourcesResponse>(new V1.ResourcesMetaDataResponseV1Model
            {
                Resources = new List<V1.ResourceMetadataV1Model> { new V1.ResourceMetadataV1Model { Uuid = Guid.NewGuid(), Type = V1.ResourceTypeV1.PROFILES } },
                Actions = new List<V1.ResourceActionV1Model> { new V1.ResourceActionV1Model { Uuid = Guid.NewGuid(), Type = V1.ResourceTypeV1.APPS, Action = "REMOVE" } },
                Overrides = new List<V1.ResourceOverrideResponseV1Model> { new V1.ResourceOverrideResponseV1Model { OverrideType = V1.OverrideTypeV1.ONETIMEPERSISTABLE, ResourceType = V1.ResourceTypeV1.APPS } }
            });

            Assert.Equal(ResourceType.PROFILES, Assert.Single(v1.Resources).Type);
            Assert.Equal(ResourceType.APPS, Assert.Single(v1.ResourceActions).Type);
            Assert.Equal(OverrideType.ONETIME_PERSISTABLE, Assert.Single(v1.Overrides).OverrideType);

            var v2 = mapper.Map<OverrideModel>(new V2.ResourceOverrideResponseV2Model { OverrideType = V2.OverrideTypeV2.RULE });
            Assert.Equal(OverrideType.RULE, v2.OverrideType);
        }

        [Fact]
        public void DeviceStateJson_IsReadWithSegmentsAndNestedAttributes()
        {
            const string json = @"{""uuid"":""22222222-2222-2222-2222-222222222222"",""last_seen_at"":""2024-01-02T03:04:05+00:00"",
""segments"":{""application"":{""attributes"":{""apps"":[{""name"":""a"",""version"":""1""}],""count"":1}}}}";

            var state = JsonConvert.DeserializeObject<DeviceStateEntity>(json, new JsonSerializerSettings { ContractResolver = new DeviceStateContractResolver() });

            Assert.Equal(new DateTimeOffset(2024, 1, 2, 3, 4, 5, TimeSpan.Zero), state.LastSeenAt);
            var attributes = state.Segments["APPLICATION"].Attributes;
            var app = (EvviNo.Hub.DeviceState.SafeNameValueMap<object>)Assert.Single((List<object>)attributes["apps"]);
            Assert.Equal("a", app["Name"]);
            Assert.Equal(1L, attributes["count"]);
        }

        private sealed class FakeScriptExecutor : IScriptExecutor
        {
            private readonly ExecutionStatus status;

            public FakeScriptExecutor(ExecutionStatus status) => this.status = status;

            public List<Guid> Executed { get; } = new List<Guid>();

            public Task<ScriptExecutionResponse> ExecuteScriptAsync(Guid scriptUuid, int executionTimeoutInSeconds)
            {
                Executed.Add(scriptUuid);
                return Task.FromResult(new ScriptExecutionResponse { ExecutionStatus = status });
            }
        }

        /// <summary>The agent's helper for the one thing the override sync asks it: the server name.</summary>
        private sealed class ServerNameHelper : RealProxy
        {
            public ServerNameHelper()
                : base(typeof(IHelper))
            {
            }

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                return call.MethodName == nameof(IHelper.GetServerName)
                    ? new ReturnMessage("uem.test", null, 0, call.LogicalCallContext, call)
                    : new ReturnMessage(new NotSupportedException(call.MethodName), call);
            }
        }

        private sealed class FakeRestClient : IUemSecureRestClient
        {
            public FakeRestClient(HttpStatusCode answer, string body)
            {
                Answer = answer;
                Body = body;
            }

            public HttpStatusCode Answer { get; set; }

            public string Body { get; set; }

            public string LastUrl { get; private set; }

            public string LastBody { get; private set; }

            public bool RetryWithServerDateTime { get; set; }

            public bool HandleServerVersionUpgrade { get; set; }

            public HttpStatusCode RetryWithDateTimeOnStatus { get; set; }

            public async Task<HttpResponseMessage> PostAsync(string requestUri, HttpContent body, Func<HttpResponseMessage, Task> errorHandler = null, Dictionary<string, string> headers = null, AuthenticationLevel authenticationLevel = AuthenticationLevel.Device)
            {
                LastUrl = requestUri;
                LastBody = await body.ReadAsStringAsync();
                return new HttpResponseMessage(Answer) { Content = new StringContent(Body, Encoding.UTF8, "application/json") };
            }

            public Task<(bool success, HttpStatusCode statusCode)> GetFileAsync(string filePath, string requestUri, Func<HttpResponseMessage, Task> errorHandler = null, Dictionary<string, string> headers = null, AuthenticationLevel authenticationLevel = AuthenticationLevel.Internal) => throw new NotSupportedException();
            public IRestClient AddInterceptor(IRestInterceptor restInterceptor) => throw new NotSupportedException();
            public IRestClient RemoveInterceptor(IRestInterceptor restInterceptor) => throw new NotSupportedException();
            public void SetTimeout(TimeSpan timeSpan) => throw new NotSupportedException();
            public Task<HttpResponseMessage> GetAsync(string requestUri, Func<HttpResponseMessage, Task> errorHandler = null, Dictionary<string, string> headers = null, AuthenticationLevel authenticationLevel = AuthenticationLevel.Device) => throw new NotSupportedException();
            public Task<HttpResponseMessage> HeadAsync(string requestUri, AuthenticationLevel authenticationLevel = AuthenticationLevel.Device) => throw new NotSupportedException();
            public Task<HttpResponseMessage> PostAsync(string requestUri, string body, Func<HttpResponseMessage, Task> errorHandler = null, Dictionary<string, string> headers = null, AuthenticationLevel authenticationLevel = AuthenticationLevel.Device) => throw new NotSupportedException();
            public Task<HttpResponseMessage> PostAsJsonAsync(string requestUri, object body, Func<HttpResponseMessage, Task> errorHandler = null, Dictionary<string, string> headers = null, AuthenticationLevel authenticationLevel = AuthenticationLevel.Device) => throw new NotSupportedException();
            public Task<HttpResponseMessage> PostAsXmlAsync(string requestUri, string body, Func<HttpResponseMessage, Task> errorHandler = null, Dictionary<string, string> headers = null, AuthenticationLevel authenticationLevel = AuthenticationLevel.Device) => throw new NotSupportedException();
            public Task<HttpResponseMessage> PostAsFormUrlAsync(string requestUri, Dictionary<string, string> body, Func<HttpResponseMessage, Task> errorHandler = null, Dictionary<string, string> headers = null, AuthenticationLevel authenticationLevel = AuthenticationLevel.Device) => throw new NotSupportedException();
            public Task<HttpResponseMessage> PostAsByteArrayAsync(string requestUri, byte[] body, Func<HttpResponseMessage, Task> errorHandler = null, Dictionary<string, string> headers = null, AuthenticationLevel authenticationLevel = AuthenticationLevel.Device) => throw new NotSupportedException();
            public Task<HttpResponseMessage> PostAsFilesAsync(string requestUri, IEnumerable<string> files, Func<HttpResponseMessage, Task> errorHandler = null, Dictionary<string, string> headers = null, AuthenticationLevel authenticationLevel = AuthenticationLevel.Device) => throw new NotSupportedException();
            public Task<HttpResponseMessage> PutAsync(string requestUri, HttpContent body, Func<HttpResponseMessage, Task> errorHandler = null, Dictionary<string, string> headers = null, AuthenticationLevel authenticationLevel = AuthenticationLevel.Device) => throw new NotSupportedException();
            public Task<HttpResponseMessage> PutAsJsonAsync(string requestUri, object body, Func<HttpResponseMessage, Task> errorHandler = null, Dictionary<string, string> headers = null, AuthenticationLevel authenticationLevel = AuthenticationLevel.Device) => throw new NotSupportedException();
            public Task<HttpResponseMessage> PutAsByteArrayAsync(string requestUri, byte[] body, Func<HttpResponseMessage, Task> errorHandler = null, Dictionary<string, string> headers = null, AuthenticationLevel authenticationLevel = AuthenticationLevel.Device) => throw new NotSupportedException();
            public void Dispose()
            {
            }
        }

        internal sealed class FakeAgentSettings : IAgentSettingsProvider
        {
            private readonly Dictionary<string, string> settings = new Dictionary<string, string>();

            public Task<bool> DeleteAgentSettingAsync(string key) => Task.FromResult(settings.Remove(key));

            public Task<bool> DeleteAgentSettingsAsync(IList<string> settingkeys) => Task.FromResult(settingkeys.All(settings.Remove));

            public Task<AgentSettingModel[]> GetAllSettingsAsync() => Task.FromResult(settings.Select(s => new AgentSettingModel { Key = s.Key, Value = s.Value }).ToArray());

            public Task<AgentSettingModel> GetSettingsAsync(string key)
                => Task.FromResult(settings.TryGetValue(key, out var value) ? new AgentSettingModel { Key = key, Value = value } : null);

            public Task<Dictionary<string, string>> GetSettingsAsync(string[] keys) => Task.FromResult(keys.Where(settings.ContainsKey).ToDictionary(k => k, k => settings[k]));

            public Task<bool> SaveAgentSettingAsync(AgentSettingModel agentSetting)
            {
                settings[agentSetting.Key] = agentSetting.Value;
                return Task.FromResult(true);
            }

            public Task<bool> SaveAgentSettingAsync(IList<AgentSettingModel> agentSettings) => Task.FromResult(agentSettings.All(s => SaveAgentSettingAsync(s).Result));
        }
    }
}
