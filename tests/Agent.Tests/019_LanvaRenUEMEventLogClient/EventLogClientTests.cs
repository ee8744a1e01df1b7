using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using LanvaRen.UEM.EventLog.Client;
using LanvaRen.UEM.EventLog.Client.Builder;
using LanvaRen.UEM.EventLog.Client.Request;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Agent.Tests.EventLogClient
{
    public class EventLogClientTests
    {
        private static readonly Guid Tenant = Guid.Parse("6c1e3b8a-0d55-4d7e-9b1a-2f0e6a4c9d11");

        private sealed class ScriptedHandler : HttpMessageHandler
        {
            private readonly Queue<HttpResponseMessage> responses;
            public readonly List<(HttpRequestMessage Request, string Body)> Seen = new();

            public ScriptedHandler(params HttpResponseMessage[] responses) => this.responses = new Queue<HttpResponseMessage>(responses);

            protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                Seen.Add((request, request.Content == null ? null : await request.Content.ReadAsStringAsync()));
                return responses.Dequeue();
            }
        }

        private sealed class Factory : IHttpClientFactory
        {
            private readonly HttpMessageHandler handler;
            public Factory(HttpMessageHandler handler) => this.handler = handler;
            public HttpClient CreateClient(string name) => new HttpClient(handler, false);
        }

        private static HttpResponseMessage Json(HttpStatusCode code, string body) =>
            new HttpResponseMessage(code) { Content = new StringContent(body, Encoding.UTF8, "application/json") };

        private static IEventLogServiceReadClient ReadClient(ScriptedHandler handler) =>
            new ServiceCollection()
                .RegisterEventLogRead("http://127.0.0.1:5999/base/", "agent-tests", new Factory(handler))
                .BuildServiceProvider()
                .GetRequiredService<IEventLogServiceReadClient>();

        private static EventLogQuery Query() =>
            EventLogQueryBuilder.Init()
                .SortBy(EventLogField.CreatedAt, SortOrder.Desc)
                .And(f => f.Add(EventLogField.EventModule, "DSM").Or(g => g.Add(EventLogField.CorrelationId, "c-1")))
                .Build();

        [Fact]
        public async Task SearchEvents_PostsTheBuiltQueryAndReadsTheResult()
        {
            var handler = new ScriptedHandler(Json(HttpStatusCode.OK, @"{""event_logs"":[],""total_count"":7}"));

            var response = await ReadClient(handler).SearchEventsAsync(Tenant, "corr-1", Query(), () => Task.FromResult("tok"), CancellationToken.None);

            Assert.True(response.IsSuccessful);
            Assert.Equal(7, response.TotalCount);
            Assert.Empty(response.EventLogs);

            var (request, body) = Assert.Single(handler.Seen);
            Assert.Equal(HttpMethod.Post, request.Method);
            Assert.Equal("http://127.0.0.1:5999/event-log/v1/events/search", request.RequestUri.ToString());
            Assert.Equal(Tenant.ToString(), string.Join("", request.Headers.GetValues("uem-tenant-uuid")));
            Assert.Equal("Bearer tok", request.Headers.Authorization.ToString());

            var json = JObject.Parse(body);
            Assert.Equal(50, (int)json["limit"]);
            Assert.Equal("Desc", (string)json["sort_by"]["CreatedAt"]);
            var and = json["filters"][0];
            Assert.Equal("AndFilter", (string)and["filter_type"]);
            Assert.Equal("EventModule", (string)and["term_match"][0]["key"]);
            Assert.Equal("DSM", (string)and["term_match"][0]["value"]);
            Assert.Equal("OrFilter", (string)and["filters"][0]["filter_type"]);
        }

        [Fact]
        public async Task SearchEvents_ClientErrorIsNotRetriedAndCarriesTheServerError()
        {
            var handler = new ScriptedHandler(Json(HttpStatusCode.BadRequest, @"{""code"":3001,""title"":""bad filter""}"));

            var response = await ReadClient(handler).SearchEventsAsync(Tenant, "corr-2", Query(), () => Task.FromResult("tok"), CancellationToken.None);

            Assert.False(response.IsSuccessful);
            Assert.Equal(HttpStatusCode.BadRequest, response.HttpStatusCode);
            Assert.Equal(3001, response.Error.ErrorCode);
            Assert.Equal("bad filter", response.Error.Message);
            Assert.Single(handler.Seen);
        }

        [Fact]
        public async Task CountEvents_RetriesAServerBusyAnswer()
        {
            var handler = new ScriptedHandler(
                Json(HttpStatusCode.ServiceUnavailable, "{}"),
                Json(HttpStatusCode.OK, @"{""total_count"":3}"));

            var response = await ReadClient(handler).CountEventsAsync(Tenant, "corr-3", new EventLogCountQuery(), () => Task.FromResult("tok"), CancellationToken.None);

            Assert.True(response.IsSuccessful);
            Assert.Equal(3, response.TotalCount);
            Assert.Equal(2, handler.Seen.Count);
            Assert.Equal("/event-log/v1/events/count", handler.Seen[1].Request.RequestUri.AbsolutePath);
        }

        [Fact]
        public async Task FailingTokenDelegate_IsWrappedAndNoRequestIsSent()
        {
            var handler = new ScriptedHandler();

            var error = await Assert.ThrowsAsync<Exception>(() => ReadClient(handler).SearchEventsAsync(
                Tenant, "corr-4", Query(), () => throw new InvalidOperationException("no token"), CancellationToken.None));

            Assert.Equal("Unable to fetch access token.", error.Message);
            Assert.IsType<InvalidOperationException>(error.InnerException);
            Assert.Empty(handler.Seen);
        }
    }
}
