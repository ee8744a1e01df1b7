using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Threading.Tasks;
using Core.Business;
using Core.Model;
using Microsoft.Extensions.Logging.Abstractions;
using VELVEREN.Win32.Utilities;
using VELVEREN.Win32.Utilities.FeatureHelper;
using VELVEREN.Win32.Utilities.ProxyHelper;
using Xunit;

namespace Agent.Tests.Win32Utilities
{
    /// <summary>
    /// The agent's proxy, which the command processor makes the default of every web request.
    /// </summary>
    public class ProxyTests
    {
        [Fact]
        public async Task WithNoProxySet_TheAgentsRequestsGoStraightToTheServer()
        {
            // No proxy settings stored and proxy discovery off.
            var proxy = new AwProxy(NoAnswers<IProxyHelper>.Create(), NoAnswers<IFeatureHelper>.Create(), NoAnswers<IAgentSettingBusiness>.Create(), NullLogger<AwProxy>.Instance);
            var port = FreePort();
            using (var server = new HttpListener())
            {
                server.Prefixes.Add($"http://localhost:{port}/");
                server.Start();
                var answer = server.GetContextAsync().ContinueWith(t => { t.Result.Response.StatusCode = 200; t.Result.Response.Close(); });

                var request = WebRequest.Create($"http://localhost:{port}/deviceservices/awmdmsdk/v3/processor");
                request.Proxy = proxy;
                using (var response = (HttpWebResponse)await request.GetResponseAsync())
                {
                    Assert.Equal(HttpStatusCode.OK, response.StatusCode);
                }

                await answer;
            }
        }

        [Fact]
        public async Task AfterTheSettingsStoreFailedOnce_TheNextRequestGoesThroughTheConfiguredProxy()
        {
            // A manual proxy is stored; the first read of the settings store fails.
            var settings = new Settings(failures: 1) { ["AutoDetectProxy"] = "false", ["ProxyServerAddress"] = "proxy.example", ["ProxyPort"] = "8080" };
            var proxy = new AwProxy(NoAnswers<IProxyHelper>.Create(), NoAnswers<IFeatureHelper>.Create(), settings, NullLogger<AwProxy>.Instance);
            var destination = new Uri("https://server.example/deviceservices/awmdmsdk/v3/processor");

            Assert.Null(await proxy.GetProxyAsync(destination));
            Assert.Equal(new Uri("http://proxy.example:8080"), await proxy.GetProxyAsync(destination));
        }

        private static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        /// <summary>The agent settings store, whose first reads fail as a locked database does.</summary>
        private sealed class Settings : Dictionary<string, string>, IAgentSettingBusiness
        {
            private int failures;

            public Settings(int failures) => this.failures = failures;

            public Task<AgentSettingModel> GetSettingsAsync(string key)
            {
                if (failures-- > 0)
                {
                    throw new InvalidOperationException("database is locked");
                }

                return Task.FromResult(TryGetValue(key, out var value) ? new AgentSettingModel { Key = key, Value = value } : null);
            }

            public Task<bool> DeleteAgentSettingAsync(string key) => throw new NotSupportedException();
            public Task<bool> DeleteAgentSettingsAsync(IList<string> settingkeys) => throw new NotSupportedException();
            public Task<AgentSettingModel[]> GetAllSettingsAsync() => throw new NotSupportedException();
            public Task<Dictionary<string, string>> GetSettingsAsync(string[] keys) => throw new NotSupportedException();
            public Task<bool> SaveAgentSettingAsync(AgentSettingModel agentSetting) => throw new NotSupportedException();
            public Task<bool> SaveAgentSettingAsync(IList<AgentSettingModel> agentSettings) => throw new NotSupportedException();
        }

        /// <summary>Answers every asynchronous call with the empty value of its result.</summary>
        private sealed class NoAnswers<T> : RealProxy where T : class
        {
            private NoAnswers() : base(typeof(T))
            {
            }

            public static T Create() => (T)new NoAnswers<T>().GetTransparentProxy();

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                var type = ((MethodInfo)call.MethodBase).ReturnType;
                object value = null;
                if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Task<>))
                {
                    var result = type.GetGenericArguments()[0];
                    value = typeof(Task).GetMethod(nameof(Task.FromResult)).MakeGenericMethod(result)
                        .Invoke(null, new[] { result.IsValueType ? Activator.CreateInstance(result) : null });
                }

                return new ReturnMessage(value, null, 0, call.LogicalCallContext, call);
            }
        }
    }
}
