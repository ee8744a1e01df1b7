using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using LanvaRen.UEM.DesiredStateManagement.APIClient.Api.V1.EntitledOverrides;
using LanvaRen.UEM.DesiredStateManagement.APIClient.Api.V1.Events;
using LanvaRen.UEM.DesiredStateManagement.APIClient.Api.V2;
using LanvaRen.UEM.DesiredStateManagement.APIClient.Client;
using LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V1.EntitledOverrides;
using LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V1.Events;
using LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Agent.Tests.DesiredStateManagementApiClient
{
    public class DsmApiClientTests
    {
        private static readonly Guid Tenant = Guid.Parse("11111111-1111-1111-1111-111111111111");
        private static readonly Guid Device = Guid.Parse("22222222-2222-2222-2222-222222222222");
        private static readonly Guid User = Guid.Parse("33333333-3333-3333-3333-333333333333");

        private sealed class ServerHandler : HttpMessageHandler
        {
            private readonly Queue<(HttpStatusCode Status, string Body)> responses;

            public ServerHandler(params (HttpStatusCode, string)[] responses)
            {
                this.responses = new Queue<(HttpStatusCode, string)>(responses);
            }

            public List<(HttpRequestMessage Request, string Body)> Requests { get; } = new List<(HttpRequestMessage, string)>();

            protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                Requests.Add((request, request.Content == null ? null : await request.Content.ReadAsStringAsync()));
                var (status, body) = responses.Count > 1 ? responses.Dequeue() : responses.Peek();
                return new HttpResponseMessage(status) { Content = new StringContent(body, Encoding.UTF8, "application/json") };
            }
        }

        private static Configuration Config(string keyName) =>
            new Configuration { BasePath = "http://dsm.test/api", ApiKey = new Dictionary<string, string> { [keyName] = "secret" } };

        private static string Header(HttpRequestMessage request, string name) => string.Join(",", request.Headers.GetValues(name));

        [Fact]
        public async Task GetActionsAsync_SendsQueryAndHeaders_AndParsesTypedResponse()
        {
            var handler = new ServerHandler((HttpStatusCode.OK,
                "{\"token\":\"t-1\",\"customer_uuid\":\"" + Tenant + "\"," +
                "\"resources\":[{\"resource_uuid\":\"" + Device + "\",\"resource_type\":\"APPS\",\"properties\":{\"name\":\"app\"}}]," +
                "\"actions\":[{\"action_category\":\"RESOURCE_ACTION\"}]}"));
            var api = new ActionsV2Api(new HttpClient(handler), Config("DsmQuery"));

            ActionResponseV2Model response = await api.GetActionsAsync(Device, "WINDOWS", Tenant, userUuid: User, forceSync: true);

            var (request, _) = handler.Requests.Single();
            Assert.Equal(HttpMethod.Get, request.Method);
            Assert.Equal("http://dsm.test/api/v2/devices/" + Device + "/actions?user_uuid=" + User + "&device_type=WINDOWS&force_sync=true", request.RequestUri.AbsoluteUri);
            Assert.Equal(Tenant.ToString(), Header(request, "uem-tenant-uuid"));
            Assert.Equal("secret", Header(request, "DsmQuery"));
            Assert.Contains("application/problem+json", Header(request, "Accept"));
            Assert.Equal("t-1", response.Token);
            Assert.Equal(Tenant, response.CustomerUuid);
            Assert.Equal(ResourceTypeV2.APPS, response.Resources.Single().ResourceType);
            Assert.Equal("app", response.Resources.Single().Properties["name"]);
            Assert.IsType<ResourceActionResponseV2Model>(response.Actions.Single().ActualInstance);
        }

        [Fact]
        public void ActionChangeEvent_PostsJsonBodyThroughTheSynchronousClient()
        {
            var handler = new ServerHandler((HttpStatusCode.Accepted, ""));
            var api = new DeviceActionEventV1Api(new HttpClient(handler), Config("DsmWrite"));
            var change = new DeviceActionChangeModel
            {
                Action = "INSTALL",
                ResourceUuid = User,
                ResourceType = ResourceType.Config_profile,
                Status = DeviceActionStatus.Action_completed,
                Sources = new List<Source> { new Source(type: "HUB", identifier: Tenant, name: "n", tag: "t") }
            };

            api.ActionChangeEvent(Device, Tenant, new DeviceActionChangeEventRequest(new DeviceContext(Device, User), new List<DeviceActionChangeModel> { change }));

            var (request, body) = handler.Requests.Single();
            Assert.Equal(HttpMethod.Post, request.Method);
            Assert.Equal("/api/v1/channels/" + Device + "/events/device-actions", request.RequestUri.AbsolutePath);
            Assert.Equal("application/json", request.Content.Headers.ContentType.MediaType);
            Assert.Equal("secret", Header(request, "DsmWrite"));
            var json = JObject.Parse(body);
            Assert.Equal(User.ToString(), (string)json["device_context"]["user_uuid"]);
            var sent = json["action_change_events"].Single();
            Assert.Equal("config_profile", (string)sent["resource_type"]);
            Assert.Equal("action_completed", (string)sent["status"]);
            Assert.Equal("HUB", (string)sent["sources"].Single()["type"]);
        }

        [Fact]
        public async Task ErrorStatus_BecomesApiException_After500IsRetried()
        {
            var handler = new ServerHandler((HttpStatusCode.InternalServerError, "{\"code\":2005}"));
            var api = new ResourcesV2Api(new HttpClient(handler), Config("DsmQuery"));

            var ex = await Assert.ThrowsAsync<ApiException>(() => api.GetResourcesAsync(User, Device, Tenant));

            Assert.Equal(500, ex.ErrorCode);
            Assert.Contains("GetResources", ex.Message);
            Assert.Contains("2005", ex.Message);
            Assert.Equal(4, handler.Requests.Count);
        }

        [Fact]
        public async Task EntitledOverrideResources_PostsToTheEntitledOverridesPath()
        {
            var handler = new ServerHandler((HttpStatusCode.NoContent, ""));
            var api = new EntitledOverridesV1Api(new HttpClient(handler), Config("DsmWrite"));

            api.EntitledOverrideResources(User, Device, Tenant, new EntitledOverridesRequest());
            await api.EntitledOverrideResourcesAsync(User, Device, Tenant, new EntitledOverridesRequest());

            Assert.All(handler.Requests, r => Assert.Equal("/api/v1/users/" + User + "/devices/" + Device + "/resources/entitled-overrides", r.Request.RequestUri.AbsolutePath));
        }

        [Fact]
        public async Task TransientServerError_IsRetriedByTheDefaultPolicy()
        {
            var handler = new ServerHandler((HttpStatusCode.ServiceUnavailable, ""), (HttpStatusCode.OK, "{\"token\":\"after-retry\"}"));
            var api = new ResourcesV2Api(new HttpClient(handler), Config("DsmQuery"));

            ResourcesMetaDataResponseV2Model response = await api.GetResourcesAsync(User, Device, Tenant);

            Assert.Equal("after-retry", response.Token);
            Assert.Equal(2, handler.Requests.Count);
        }
    }
}
