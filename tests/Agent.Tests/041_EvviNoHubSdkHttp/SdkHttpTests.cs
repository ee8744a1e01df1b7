using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using EvviNo.Hub.Sdk.Http.DelegatingHandlers;
using EvviNo.Hub.Sdk.Http.Extension;
using Microsoft.Extensions.Logging;
using Xunit;

namespace Agent.Tests.SdkHttp
{
    /// <summary>
    /// Answers each request with the reply the test gives, and keeps each request sent; it may sit in
    /// front of an HttpClientHandler that it never calls.
    /// </summary>
    internal class StubHandler : DelegatingHandler
    {
        private readonly Func<HttpRequestMessage, HttpResponseMessage> reply;

        public StubHandler(Func<HttpRequestMessage, HttpResponseMessage> reply) => this.reply = reply;

        public List<HttpRequestMessage> Sent { get; } = new List<HttpRequestMessage>();

        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            Sent.Add(request);
            var response = reply(request);
            response.RequestMessage = request;
            return Task.FromResult(response);
        }
    }

    public class SdkHttpTests
    {
        private class ListLogger : ILogger<LoggingDelegatingHandler>
        {
            public List<(LogLevel Level, string Text)> Entries { get; } = new List<(LogLevel, string)>();

            public IDisposable BeginScope<TState>(TState state) => null;

            public bool IsEnabled(LogLevel logLevel) => true;

            public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter) =>
                Entries.Add((logLevel, formatter(state, exception)));
        }

        [Fact]
        public async Task LoggingHandler_LogsTheExchangeAsOneDebugEntry_WithSecretsMasked()
        {
            var logger = new ListLogger();
            var handler = new StubHandler(_ => new HttpResponseMessage(HttpStatusCode.Accepted) { Content = new StringContent("reply-body") });
            var client = new HttpClient(new LoggingDelegatingHandler(handler, logger));
            var request = new HttpRequestMessage(HttpMethod.Post, "https://api.test/items") { Content = new StringContent("request-body") };
            request.Headers.TryAddWithoutValidation("Authorization", "Bearer secret-token");
            request.Headers.TryAddWithoutValidation("X-Trace", "trace-1");

            var response = await client.SendAsync(request);

            Assert.Equal(HttpStatusCode.Accepted, response.StatusCode);
            var (level, text) = Assert.Single(logger.Entries);
            Assert.Equal(LogLevel.Debug, level);
            Assert.Contains("Authorization:***", text);
            Assert.DoesNotContain("secret-token", text);
            Assert.Contains("X-Trace:trace-1", text);
            Assert.Contains("request-body", text);
            Assert.Contains("reply-body", text);

            // A send that fails leaves nothing in the log.
            var failing = new HttpClient(new LoggingDelegatingHandler(new StubHandler(_ => throw new HttpRequestException("down")), logger));
            await Assert.ThrowsAsync<HttpRequestException>(() => failing.GetAsync("https://api.test/"));
            Assert.Single(logger.Entries);
        }

        [Fact]
        public void ParseQueryString_LowercasesKeys_KeepsFurtherEquals_AndGivesFlagsAnEmptyValue()
        {
            var query = new Uri("awgb://oauth2?Code=abc&state=a=b;flag").ParseQueryString();

            Assert.Equal(new Dictionary<string, string> { ["code"] = "abc", ["state"] = "a=b", ["flag"] = "" }, query);
            Assert.Empty(new Uri("awgb://oauth2").ParseQueryString());
            Assert.Throws<ArgumentException>(() => new Uri("https://x.test/?A=1&a=2").ParseQueryString());
        }
    }
}
