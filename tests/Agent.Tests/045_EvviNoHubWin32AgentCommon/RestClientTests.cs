using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using EvviNo.Hub.Logging;
using EvviNo.Hub.Win32Agent.Common.Rest;
using EvviNo.Hub.Win32Agent.Common.Util;
using Xunit;

namespace Agent.Tests.Win32AgentCommon
{
    public class RestClientTests
    {
        /// <summary>
        /// Stands for the server: records each request (with its body) and answers from a function.
        /// </summary>
        private class ServerHandler : HttpMessageHandler
        {
            private readonly Func<HttpRequestMessage, HttpResponseMessage> answer;

            public ServerHandler(Func<HttpRequestMessage, HttpResponseMessage> answer)
            {
                this.answer = answer;
            }

            public List<(HttpRequestMessage Request, string Body)> Requests { get; } = new List<(HttpRequestMessage, string)>();

            protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                Requests.Add((request, request.Content == null ? null : await request.Content.ReadAsStringAsync()));
                return answer(request);
            }
        }

        private class SigningInterceptor : IRestInterceptor
        {
            public List<HttpStatusCode> Responses { get; } = new List<HttpStatusCode>();

            public Task OnRequest(HttpRequestMessage request)
            {
                request.AddHeader("X-Signature", "signed");
                return Task.CompletedTask;
            }

            public Task<HttpResponseMessage> OnResponse(HttpRequestMessage request, HttpResponseMessage response)
            {
                Responses.Add(response.StatusCode);
                return Task.FromResult(response);
            }
        }

        [Fact]
        public async Task PostSendsJsonThroughTheInterceptorsWithTheAgentHeaders()
        {
            var server = new ServerHandler(r => new HttpResponseMessage(HttpStatusCode.Created) { Content = new StringContent("{\"Id\":7}") });
            var interceptor = new SigningInterceptor();
            HttpResponseMessage seenByErrorHandler = null;
            IRestClient client = new RestClient(new HttpClient(server));
            client.AddInterceptor(interceptor);

            HttpResponseMessage response;
            using (Microsoft.Extensions.Logging.Abstractions.NullLogger.Instance.BeginCorrelationIdScope("corr-1"))
                response = await client.PostAsJsonAsync("http://server.test/api/items", new { Name = "x" }, r => { seenByErrorHandler = r; return Task.CompletedTask; }, new Dictionary<string, string> { ["X-Extra"] = "1" });

            var (request, body) = server.Requests.Single();
            Assert.Equal(HttpMethod.Post, request.Method);
            Assert.Equal("application/json", request.Content.Headers.ContentType.MediaType);
            Assert.Equal("x", Newtonsoft.Json.Linq.JObject.Parse(body)["Name"]);
            Assert.Equal("signed", request.Headers.GetValues("X-Signature").Single());
            Assert.Equal("1", request.Headers.GetValues("X-Extra").Single());
            Assert.Equal("corr-1", request.Headers.GetValues("X-Correlation-ID").Single());
            Assert.StartsWith("LanvarenWindowsHubAgent/", string.Join(" ", request.Headers.GetValues("User-Agent")));
            Assert.Equal(HttpStatusCode.Created, interceptor.Responses.Single());
            Assert.Same(response, seenByErrorHandler);
            Assert.Equal(7, (await response.ReadAsJsonAsync<Dictionary<string, int>>())["Id"]);
        }

        [Fact]
        public async Task ContentTypesFollowTheBodyKind()
        {
            var server = new ServerHandler(r => new HttpResponseMessage(HttpStatusCode.OK));
            var client = new RestClient(new HttpClient(server));

            await client.PostAsByteArrayAsync("http://server.test/bytes", new byte[] { 1, 2 });
            await client.PostAsXmlAsync("http://server.test/xml", "<a/>");
            await client.PostAsFormUrlAsync("http://server.test/form", new Dictionary<string, string> { ["k"] = "v" });

            Assert.Equal(new[] { "application/octet-stream", "application/xml", "application/x-www-form-urlencoded" },
                server.Requests.Select(r => r.Request.Content.Headers.ContentType.MediaType));
            Assert.Equal("k=v", server.Requests[2].Body);
        }

        [Fact]
        public async Task RemovedInterceptorsNoLongerSeeRequests()
        {
            var server = new ServerHandler(r => new HttpResponseMessage(HttpStatusCode.OK));
            var first = new SigningInterceptor();
            var client = new RestClient(new HttpClient(server)).AddInterceptor(first).AddInterceptor(new SigningInterceptor());

            client.RemoveInterceptor(new SigningInterceptor());
            await client.GetAsync("http://server.test/");

            Assert.Empty(first.Responses);
            Assert.False(server.Requests.Single().Request.Headers.Contains("X-Signature"));
        }

        [Fact]
        public async Task FailedRequestsBecomeRestExceptionsNamingTheUrl()
        {
            var client = new RestClient(new HttpClient(new ServerHandler(r => throw new HttpRequestException("unreachable"))));

            var ex = await Assert.ThrowsAsync<RestException>(() => client.PutAsJsonAsync("http://server.test/put", new { }));

            Assert.Contains("http://server.test/put", ex.Message);
            Assert.IsType<HttpRequestException>(ex.InnerException);
        }

        [Fact]
        public async Task ServerResponsesGiveTheirDateAndFriendlyError()
        {
            var response = new HttpResponseMessage(HttpStatusCode.BadGateway) { Content = new StringContent("upstream down") };
            response.Headers.TryAddWithoutValidation("Date", "Tue, 10 Jun 2025 08:30:00 GMT");

            Assert.Equal(new DateTime(2025, 6, 10, 8, 30, 0), response.GetServerDateTime());
            Assert.Equal(DateTime.MinValue, new HttpResponseMessage().GetServerDateTime());

            var error = await response.GetFriendlyError("sync");
            Assert.Equal((502, "ERR_Server_Error", "sync", "upstream down"), (error.ErrorCode, error.ErrorMessage, error.Location, error.Details));
        }

        [Theory]
        [InlineData("server.test", true, "https://server.test/")]
        [InlineData("server.test:8443", true, "https://server.test:8443/")]
        [InlineData("http://server.test/path", false, "http://server.test/path")]
        [InlineData("http://server.test", true, null)]
        public void BaseUrlsTakeTheRequiredScheme(string url, bool https, string expected)
        {
            Assert.Equal(expected != null, UrlHelper.IsValidUrl(url, https));
            if (expected != null)
                Assert.Equal(expected, UrlHelper.GetBaseUrl(url, https));
            else
                Assert.Throws<ArgumentException>(() => UrlHelper.GetBaseUrl(url, https));
        }
    }
}
