using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using EvviNo.Hub.Sdk.Console.Settings;
using EvviNo.Hub.Sdk.Settings;
using EvviNo.Sdk.Security;
using Microsoft.Extensions.Logging.Abstractions;

namespace Agent.Tests.SdkConsole
{
    /// <summary>Answers each request with the reply the test gives, and keeps each request with its body.</summary>
    internal class StubHandler : HttpMessageHandler
    {
        private readonly Func<HttpRequestMessage, HttpResponseMessage> reply;

        public StubHandler(Func<HttpRequestMessage, HttpResponseMessage> reply) => this.reply = reply;

        public List<(HttpRequestMessage Request, string Body)> Sent { get; } = new List<(HttpRequestMessage, string)>();

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            Sent.Add((request, request.Content == null ? null : await request.Content.ReadAsStringAsync()));
            var response = reply(request);
            response.RequestMessage = request;
            return response;
        }
    }

    /// <summary>Hands out clients over one handler and notes the client names asked for.</summary>
    internal class StubClientFactory : IHttpClientFactory
    {
        private readonly HttpMessageHandler handler;

        public StubClientFactory(HttpMessageHandler handler) => this.handler = handler;

        public List<string> Names { get; } = new List<string>();

        public HttpClient CreateClient(string name)
        {
            Names.Add(name);
            return new HttpClient(handler, false);
        }
    }

    /// <summary>An in-memory token vault; a missing key reads as an empty string, as the secure vault gives.</summary>
    internal class MemoryTokenVault : ITokenVault
    {
        public Dictionary<string, string> Values { get; } = new Dictionary<string, string>();

        public Task<string> GetAsync(string key) => Task.FromResult(Values.TryGetValue(key, out var value) ? value : string.Empty);

        public Task<bool> InsertAsync(string key, string value) => UpdateAsync(key, value);

        public Task<bool> RemoveAsync(string key) => Task.FromResult(Values.Remove(key));

        public Task<bool> UpdateAsync(string key, string value)
        {
            Values[key] = value;
            return Task.FromResult(true);
        }
    }

    /// <summary>An in-memory settings cache.</summary>
    internal class MemorySettingsCache : ISettingsCache
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public void Delete(string key) => values.Remove(key);

        public T Get<T>(string key) => values.TryGetValue(key, out var value) ? (T)value : default;

        public void Set<T>(string key, T value) => values[key] = value;
    }

    /// <summary>Console settings over a settings cache, with a fixed bundle id.</summary>
    internal class TestConsoleSettings : DeviceSettings, IConsoleSettings
    {
        public TestConsoleSettings(ISettingsCache cache) : base(NullLogger<DeviceSettings>.Instance, cache)
        {
        }

        public override string BundleId => "com.test.hub";

        public Version ConsoleVersion { get; set; }

        public string GroupId { get; set; }
    }
}
