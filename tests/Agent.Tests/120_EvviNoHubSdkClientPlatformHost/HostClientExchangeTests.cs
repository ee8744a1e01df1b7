using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using EvviNo.Hub.Sdk.ClientPlatform.Api;
using EvviNo.Hub.Sdk.ClientPlatform.Client;
using EvviNo.Hub.Sdk.ClientPlatform.Client.NamedPipes;
using EvviNo.Hub.Sdk.ClientPlatform.CommonUtilities;
using EvviNo.Hub.Sdk.ClientPlatform.Host;
using EvviNo.Hub.Sdk.ClientPlatform.Host.DataCache;
using EvviNo.Hub.Sdk.ClientPlatform.LiteDbCache;
using EvviNo.Hub.Sdk.ClientPlatform.MicrosoftPluginResolver;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;

namespace Agent.Tests.ClientPlatformHost
{
    /// <summary>
    /// Plugin type of the client that serves requests (as IWin32Agent is the service's).
    /// </summary>
    public interface ITestService : IClientPlugin
    {
    }

    /// <summary>
    /// Plugin type of the client that asks (as IJalsaTro is the tray program's).
    /// </summary>
    public interface ITestCaller : IClientPlugin
    {
    }

    /// <summary>
    /// The service's plugin: answers "Echo" requests and keeps the changes of the "TestCache" data it is told of.
    /// </summary>
    public class EchoPlugin : ITestService
    {
        public static readonly BlockingCollection<(string DataName, string Hash, string Data)> Changes = new BlockingCollection<(string, string, string)>();

        public string Name => nameof(EchoPlugin);

        public Task OnStartup(IClient client) => Task.WhenAll(
            client.RegisterRequestHandlerAsync<string, string>(this, "Echo", (messageId, requestName, text) => Task.FromResult((MessageStatus.Ok, "echo:" + text))),
            client.RegisterDataChangedHandlerAsync<string>(this, OnChangedAsync, "TestCache", "*"));

        private Task OnChangedAsync(string messageId, string cacheName, string dataName, string dataHash, string data)
        {
            Changes.Add((dataName, dataHash, data));
            return Task.CompletedTask;
        }
    }

    /// <summary>
    /// A host started as the agent service starts it (HostCommunicationHandler.StartClientPlatformHostAsync):
    /// a LiteDB data cache, a new CA certificate, and a named pipe that the clients of the service's folder may use.
    /// </summary>
    public sealed class HostFixture : IDisposable
    {
        public HostFixture()
        {
            Folder = Path.Combine(Path.GetTempPath(), "hubhost_" + ObjectId.GenerateNewId());
            PipeName = "hubtest_" + ObjectId.GenerateNewId();

            // The service registers its plugins as the agent service does (TaskSchedulerServiceCollectionExtensions).
            PluginResolver = new PluginResolver();
            PluginResolver.AddServiceCollection(nameof(ITestService), new ServiceCollection());
            PluginResolver.AddServicesToCollection<ITestService>(nameof(ITestService), false);
            Utils.Initialize(NullLogger.Instance, PluginResolver);

            var cacheSettings = new CacheManagerSettings { DbFile = Path.Combine(Folder, "HubClientDb.db"), DbPassword = "secret", KeepOpen = false };
            Directory.CreateDirectory(Folder);
            CacheManager.Instance.SetProviderFactory(new LiteDbCacheProviderFactory(cacheSettings));
            CacheManagerExtensions.SetCachePersistent(CacheManager.Instance, "$host_state", true);
            CertUtils.Instance.CreateCaCert(365);

            var adminChallengeFolder = Path.Combine(Folder, "HubAdmin");
            Directory.CreateDirectory(adminChallengeFolder);
            Host = HubHost.Create(new HostSettings
            {
                AdminChallengeFolder = adminChallengeFolder,
                Clients = NewClients(),
                CacheSettings = cacheSettings,
                Protocols = new List<IHostProtocol> { new NamedPipesHostProtocolSettings { PipeName = PipeName } },
            });
            Assert.True(Host.StartAsync().GetAwaiter().GetResult());
        }

        public PluginResolver PluginResolver { get; }

        public string Folder { get; }

        public string PipeName { get; }

        public HubHost Host { get; }

        public ClientSettings ClientSettings => SettingsFor(PipeName);

        public static ClientSettings SettingsFor(string pipeName) =>
            new ClientSettings { Protocol = new ProtocolSettings { NamedPipes = new NamedPipesProtocolSettings { PipeName = pipeName } } };

        /// <summary>
        /// As the service allows the programs of its own folder: here, the folder of the test host.
        /// </summary>
        public static Dictionary<string, ClientSecurity> NewClients()
        {
            var ownFolder = new EvviNo.Hub.Sdk.ClientPlatform.Api.FileInfo { Path = Path.GetDirectoryName(Path.GetFullPath(Environment.GetCommandLineArgs()[0])) };
            return new Dictionary<string, ClientSecurity>
            {
                { "TestService", new ClientSecurity { RemoteAssemblyInfo = ownFolder } },
                { "TestCaller", new ClientSecurity { RemoteAssemblyInfo = ownFolder } },
                { "Elsewhere", new ClientSecurity { RemoteAssemblyInfo = new EvviNo.Hub.Sdk.ClientPlatform.Api.FileInfo { Path = "/nowhere" } } },
            };
        }

        public void Dispose()
        {
            Host.Stop().GetAwaiter().GetResult();
        }
    }

    public class HostClientExchangeTests : IClassFixture<HostFixture>
    {
        private readonly HostFixture fixture;

        public HostClientExchangeTests(HostFixture fixture)
        {
            this.fixture = fixture;
        }

        private static async Task<T> Within<T>(Task<T> task)
        {
            Assert.Same(task, await Task.WhenAny(task, Task.Delay(20000)));
            return await task;
        }

        private async Task<IClient> StartedServiceAsync()
        {
            Utils.Initialize(null, fixture.PluginResolver);
            var service = HubClient<ITestService>.Instance;
            await service.StartAsync(fixture.ClientSettings);
            Assert.True(service.Started, service.ConnectionState.ToString());
            for (var i = 0; i < 200 && !service.Plugins.Any(x => x.Started); i++)
                await Task.Delay(50);
            Assert.Equal(new[] { nameof(EchoPlugin) }, service.Plugins.Where(x => x.Started).Select(x => x.Name));
            return service;
        }

        private async Task<IClient> StartedCallerAsync()
        {
            var caller = HubClient<ITestCaller>.Instance;
            await caller.StartAsync(fixture.ClientSettings);
            Assert.True(caller.Started, caller.ConnectionState.ToString());
            return caller;
        }

        [Fact]
        public async Task ARequestOfOneClientIsAnsweredByTheClientSubscribedToIt()
        {
            await StartedServiceAsync();
            var caller = await StartedCallerAsync();

            Assert.Equal("echo:ping", await Within(caller.PublishRequestAsync<string, string>("Echo", "ping")));

            // A request nobody subscribed to comes back unhandled.
            var unhandled = await Within(caller.PublishRequestAsync(new HubMessage { Name = "Nobody.Listens" }));
            Assert.Equal(MessageStatus.None, unhandled.Status);
        }

        [Fact]
        public async Task DataStoredByOneClientIsReadBackAndItsChangesReachTheSubscribers()
        {
            await StartedServiceAsync();
            var caller = await StartedCallerAsync();
            while (EchoPlugin.Changes.TryTake(out _))
            {
            }

            var hash = await Within(caller.SetDataAsync("TestCache", "color", "blue"));
            Assert.False(string.IsNullOrEmpty(hash));
            Assert.Equal("blue", await Within(caller.GetDataAsync<string>("TestCache", "color")));
            Assert.True(EchoPlugin.Changes.TryTake(out var change, 20000));
            Assert.Equal(("color", hash, "blue"), change);

            Assert.True(await Within(caller.DeleteDataAsync("TestCache", "color")));
            Assert.Null(await Within(caller.GetDataAsync<string>("TestCache", "color")));
            Assert.True(EchoPlugin.Changes.TryTake(out change, 20000));
            Assert.Equal("color", change.DataName);
            Assert.Null(change.Data);

            // Caches whose names start with '$' belong to the host.
            Assert.Null(await Within(caller.SetDataAsync("$hubCertStore", "ca_cert", "mine")));
        }

        [Theory]
        [InlineData("Elsewhere", HostConnectionState.Failure)]
        [InlineData("Stranger", HostConnectionState.ClientSettingsNeeded)]
        public async Task AClientNotAllowedIsNotConnected(string location, HostConnectionState expected)
        {
            // "Elsewhere" may only connect from another folder; "Stranger" is unknown and brings no secret.
            var client = new HubClient<ITestCaller> { Location = location };
            await Within(client.StartAsync(fixture.ClientSettings).ContinueWith(_ => true));

            Assert.False(client.Started);
            Assert.Equal(expected, client.ConnectionState);
        }

        [Fact]
        public async Task AClientLosingTheHostIsToldAndSubscribesAgainOnReconnecting()
        {
            Utils.Initialize(null, fixture.PluginResolver);
            var stopped = await StartedHostAsync();
            var restarted = await StartedHostAsync();
            var service = new HubClient<ITestService>();
            var caller = new HubClient<ITestCaller>();
            var lost = new TaskCompletionSource<bool>();
            service.ConnectionChanged += connected =>
            {
                if (!connected)
                    lost.TrySetResult(true);
                return Task.CompletedTask;
            };

            try
            {
                await service.StartAsync(HostFixture.SettingsFor(stopped.PipeName));
                for (var i = 0; i < 200 && !service.Plugins.Any(x => x.Started); i++)
                    await Task.Delay(50);
                await stopped.Host.Stop();

                Assert.True(await Within(lost.Task));
                Assert.False(service.Started);
                Assert.Equal(HostConnectionState.Disconnected, service.ConnectionState);

                // As when the service comes back: the plugin started once, its subscription is made
                // again on the new connection.
                await service.StartAsync(HostFixture.SettingsFor(restarted.PipeName));
                await caller.StartAsync(HostFixture.SettingsFor(restarted.PipeName));
                Assert.Equal("echo:again", await Within(caller.PublishRequestAsync<string, string>("Echo", "again")));
            }
            finally
            {
                await restarted.Host.Stop();
            }
        }

        [Fact]
        public async Task AHostWhoseStartFailedCanBeStartedAgain()
        {
            // Its protocol list is missing, so the named-pipe protocol fails to start.
            var pipeName = "hubtest_" + ObjectId.GenerateNewId();
            var host = HubHost.Create(new HostSettings { Clients = HostFixture.NewClients() });
            Assert.False(await host.StartAsync());
            Assert.False(host.Started);

            host.Settings.Protocols = new List<IHostProtocol> { new NamedPipesHostProtocolSettings { PipeName = pipeName } };
            try
            {
                Assert.True(await host.StartAsync());
                var caller = new HubClient<ITestCaller>();
                await Within(caller.StartAsync(HostFixture.SettingsFor(pipeName)).ContinueWith(_ => true));
                Assert.True(caller.Started, caller.ConnectionState.ToString());
            }
            finally
            {
                await host.Stop();
            }
        }

        private static async Task<(HubHost Host, string PipeName)> StartedHostAsync()
        {
            var pipeName = "hubtest_" + ObjectId.GenerateNewId();
            var host = HubHost.Create(new HostSettings
            {
                Clients = HostFixture.NewClients(),
                Protocols = new List<IHostProtocol> { new NamedPipesHostProtocolSettings { PipeName = pipeName } },
            });
            Assert.True(await host.StartAsync());
            return (host, pipeName);
        }
    }
}
