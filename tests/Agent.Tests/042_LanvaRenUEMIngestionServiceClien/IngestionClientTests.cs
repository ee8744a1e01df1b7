using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using LanvaRen.UEM.IngestionService.Client;
using LanvaRen.UEM.IngestionService.Client.Request;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Agent.Tests.IngestionService
{
    public class IngestionClientTests
    {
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
                Requests.Add((request, await request.Content.ReadAsStringAsync()));
                var (status, body) = responses.Count > 1 ? responses.Dequeue() : responses.Peek();
                return new HttpResponseMessage(status) { Content = new StringContent(body ?? string.Empty, Encoding.UTF8, "application/json") };
            }
        }

        private static IIngestionClient Client(ServerHandler handler)
        {
            var services = new ServiceCollection().Register("http://localhost:5000/", "agent/1.0");
            services.AddHttpClient("ingestion-api").ConfigurePrimaryHttpMessageHandler(() => handler);
            return services.BuildServiceProvider().GetRequiredService<IIngestionClient>();
        }

        private static IngestionBulkRequest<object> Request(int count = 2, string accessToken = "tok") =>
            new IngestionBulkRequest<object>(
                Enumerable.Range(0, count).Select(i => new IngestionMessage<object>("device-" + i, new { Value = i }, Guid.NewGuid())).ToArray(),
                accessToken,
                "events",
                "corr-1");

        [Fact]
        public async Task PostBulkAsync_PostsItemsAndReadsMultiStatus()
        {
            var handler = new ServerHandler(((HttpStatusCode)207,
                "{\"total_count\":2,\"accepted_count\":1,\"failed_count\":1,\"faults\":[{\"identifier\":\"device-1\",\"message\":\"bad\"}]}"));

            var response = await Client(handler).PostBulkAsync(Request(), CancellationToken.None);

            var (sent, body) = handler.Requests.Single();
            Assert.Equal(HttpMethod.Post, sent.Method);
            Assert.Equal("http://localhost:5000/ingestion/v1/bulk-ingest/events", sent.RequestUri.ToString());
            Assert.Equal("Bearer tok", sent.Headers.GetValues("Authorization").Single());
            Assert.Equal("corr-1", sent.Headers.GetValues("X-Correlation-ID").Single());
            Assert.Contains("agent/1.0", string.Join(" ", sent.Headers.GetValues("User-Agent")));
            Assert.Contains("\"partition_key\":\"device-0\"", body);
            Assert.Equal((HttpStatusCode)207, response.HttpStatusCode);
            Assert.Equal(1, response.AcceptedCount);
            Assert.Equal(1, response.FailedCount);
            Assert.Equal("bad", response.Faults.Single().Message);
        }

        [Fact]
        public async Task PostBulkAsync_WithGivenFactory_SetsBaseUrlAndUserAgentPerRequest()
        {
            var handler = new ServerHandler((HttpStatusCode.OK, null));
            var factoryServices = new ServiceCollection();
            factoryServices.AddHttpClient("ingestion-api").ConfigurePrimaryHttpMessageHandler(() => handler);
            var factory = factoryServices.BuildServiceProvider().GetRequiredService<IHttpClientFactory>();
            var client = new ServiceCollection().Register("http://localhost:5001/", "agent/2.0", factory)
                .BuildServiceProvider().GetRequiredService<IIngestionClient>();

            var response = await client.PostBulkAsync(Request(3), CancellationToken.None);

            var sent = handler.Requests.Single().Request;
            Assert.Equal("http://localhost:5001/ingestion/v1/bulk-ingest/events", sent.RequestUri.ToString());
            Assert.Equal("agent/2.0", sent.Headers.GetValues("User-Agent").Single());
            Assert.Equal(3, response.AcceptedCount);
            Assert.Equal(3, response.TotalCount);
            Assert.Equal(0, response.FailedCount);
        }

        [Fact]
        public async Task PostBulkAsync_FailedStatuses_FailTheWholeBatch_AfterRetryingServerErrors()
        {
            var badRequest = new ServerHandler((HttpStatusCode.BadRequest, "{\"code\":400,\"title\":\"Request Error\",\"errors\":{\"items\":[\"empty\"]}}"));
            var response = await Client(badRequest).PostBulkAsync(Request(), CancellationToken.None);
            Assert.Single(badRequest.Requests);
            Assert.Equal(2, response.FailedCount);
            Assert.Equal(2, response.TotalCount);
            Assert.Equal("empty", response.Error.Errors["items"].Single());

            var serverError = new ServerHandler((HttpStatusCode.InternalServerError, null));
            response = await Client(serverError).PostBulkAsync(Request(), CancellationToken.None);
            Assert.Equal(4, serverError.Requests.Count);
            Assert.Equal(2, response.FailedCount);
            Assert.Equal(0, response.AcceptedCount);
        }

        [Fact]
        public async Task PostBulkAsync_RetriesThrottling_WithTheSameCorrelationId()
        {
            var handler = new ServerHandler(((HttpStatusCode)429, null), (HttpStatusCode.Created, null));

            var response = await Client(handler).PostBulkAsync(Request(), CancellationToken.None);

            Assert.Equal(2, handler.Requests.Count);
            Assert.All(handler.Requests, r => Assert.Equal("corr-1", r.Request.Headers.GetValues("X-Correlation-ID").Single()));
            Assert.Equal(HttpStatusCode.Created, response.HttpStatusCode);
            Assert.Equal(2, response.AcceptedCount);
        }

        [Fact]
        public async Task PostBulkAsync_RejectsIncompleteRequests()
        {
            var handler = new ServerHandler((HttpStatusCode.OK, null));
            var client = Client(handler);

            await Assert.ThrowsAsync<ArgumentNullException>(() => client.PostBulkAsync(Request(0), CancellationToken.None));
            await Assert.ThrowsAsync<ArgumentNullException>(() => client.PostBulkAsync(Request(accessToken: ""), CancellationToken.None));
            Assert.Empty(handler.Requests);
        }
    }
}
