using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using LanvaRen.UEM.CorrelationManager.Correlator;
using LanvaRen.UEM.CorrelationManager.DelegatingHandler;
using Xunit;

namespace Agent.Tests.CorrelationManager
{
    public class CorrelatorDelegatingHandlerTests
    {
        private sealed class CaptureHandler : HttpMessageHandler
        {
            public HttpRequestMessage Request { get; private set; }

            protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                Request = request;
                return Task.FromResult(new HttpResponseMessage(HttpStatusCode.OK));
            }
        }

        private static async Task<HttpRequestMessage> SendAsync(ICorrelator correlator, Action<HttpRequestMessage> prepare = null)
        {
            var provider = new CorrelatorProvider { Correlator = correlator };
            var capture = new CaptureHandler();
            using (var client = new HttpClient(new CorrelatorDelegatingHandler(capture, provider)))
            {
                var request = new HttpRequestMessage(HttpMethod.Get, "http://localhost/api");
                prepare?.Invoke(request);
                await client.SendAsync(request);
            }

            return capture.Request;
        }

        private static string Header(HttpRequestMessage request, string name) =>
            request.Headers.TryGetValues(name, out var values) ? values.Single() : null;

        [Fact]
        public async Task SendAsync_CarriesCorrelationIdIntoHeaders()
        {
            var id = Guid.NewGuid();

            var request = await SendAsync(new Correlator(id));

            Assert.Equal(id.ToString(), Header(request, "X-Correlation-ID"));
            Assert.Equal(id.ToString("N"), Header(request, "x-b3-traceid"));
            Assert.NotNull(Header(request, "x-b3-spanid"));
            Assert.Null(Header(request, "x-b3-parentspanid"));
        }

        [Fact]
        public async Task SendAsync_KeepsGivenCorrelationHeader()
        {
            var request = await SendAsync(new Correlator(Guid.NewGuid()), r => r.Headers.Add("X-Correlation-ID", "given"));

            Assert.Equal("given", Header(request, "X-Correlation-ID"));
        }

        [Fact]
        public async Task SendAsync_SetsParentSpan_OnlyForTheSameTrace()
        {
            var id = Guid.NewGuid();
            ICorrelator Correlator(string traceId) => new Correlator(new Dictionary<string, string>
            {
                ["X-Correlation-ID"] = id.ToString(),
                ["x-b3-traceid"] = traceId,
                ["x-b3-spanid"] = "abc",
                ["x-b3-sampled"] = "1"
            });

            var sameTrace = await SendAsync(Correlator(id.ToString("N")));
            Assert.Equal("abc", Header(sameTrace, "x-b3-parentspanid"));
            Assert.Equal("1", Header(sameTrace, "x-b3-sampled"));

            var otherTrace = await SendAsync(Correlator(Guid.NewGuid().ToString("N")));
            Assert.Null(Header(otherTrace, "x-b3-parentspanid"));
        }
    }
}
