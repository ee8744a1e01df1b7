using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Core.Model;
using Core.Provider;
using EvviNo.Hub.Sdk.ClientPlatform.Api;
using EvviNo.Hub.Sdk.ClientPlatform.CommonUtilities;
using EvviNo.Hub.Win32Agent;
using EvviNo.Hub.Win32Agent.ClientCommunication.Client;
using EvviNo.Hub.Win32Agent.DI;
using Microsoft.Extensions.DependencyInjection;
using VELVEREN.Win32.Utilities;
using VELVEREN.Win32.Utilities.FeatureHelper;
using VELVEREN.Win32.Utilities.GenericHelper;
using VELVEREN.Win32.Utilities.Hub;
using VELVEREN.Win32.Utilities.Platforms.Windows.Wrapper.Abstract;
using VELVEREN.Win32.Utilities.SecurityManager;
using VELVEREN.Win32.Utilities.Wrapper.Abstract;
using Xunit;

namespace Agent.Tests.DorriVel
{
    /// <summary>
    /// The service's host of the Hub client platform as the service registers it (AddHostCommunicationToCollection):
    /// a LiteDB data cache and CA certificate in a temporary folder, and the certificates of the clients that no
    /// executable check covers kept in the agent settings (a stand-in store); the process helpers are stand-ins.
    /// </summary>
    public class HostCommunicationTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "dorrivel-host-" + Guid.NewGuid().ToString("N"));
        private readonly Dictionary<string, string> stored = new Dictionary<string, string>();
        private readonly ServiceProvider services;

        public HostCommunicationTests()
        {
            services = new ServiceCollection()
                .AddLogging()
                .AddSingleton<IWin32TaskScheduler>(new Scheduler())
                .AddSingleton<IPipeAccessSecurityProvider>(provider => null)
                .AddSingleton(StandIn<INamedPipeServerStreamFactory>.Of((name, args) => throw new NotSupportedException(name)))
                .AddSingleton(StandIn<IFileSystemAccessController>.Of((name, args) => null))
                .AddSingleton(StandIn<IFileSystemWrapper>.Of((name, args) => name == nameof(IFileSystemWrapper.CreateDirectory) ? Directory.CreateDirectory((string)args[0]) : throw new NotSupportedException(name)))
                .AddSingleton(StandIn<IProcessHelper>.Of((name, args) => name switch
                {
                    nameof(IProcessHelper.GetCurrentProcess) => Process.GetCurrentProcess(),
                    nameof(IProcessHelper.GetExecuteablePath) => Path.GetFullPath(Environment.GetCommandLineArgs()[0]),
                    nameof(IProcessHelper.GetProcessesByName) => new Process[0],
                    _ => throw new NotSupportedException(name),
                }))
                .AddSingleton(StandIn<IHelper>.Of((name, args) => name == "get_AgentDataPath" ? folder : throw new NotSupportedException(name)))
                .AddSingleton<IFeatureHelperInternal>(new NoFeatures())
                .AddSingleton(StandIn<ICommunicationPrerequisites>.Of((name, args) => throw new NotSupportedException(name)))
                .AddSingleton(StandIn<IAgentSettingsProvider>.Of((name, args) =>
                {
                    var setting = (AgentSettingModel)args[0];
                    stored[setting.Key] = setting.Value;
                    return true;
                }))
                .AddHostCommunicationToCollection<IWin32Agent>(StandIn<IPluginResolver>.Of((name, args) => null))
                .BuildServiceProvider();
        }

        public void Dispose()
        {
            services.Dispose();
            if (Directory.Exists(folder))
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public async Task TheHostStarts_AndKeepsTheCertificatesOfTheClientsNoExecutableCheckCovers()
        {
            var handler = services.GetRequiredService<IHostCommunicationHandler>();

            Assert.True(await handler.StartClientPlatformHostAsync(Path.Combine(folder, "Hub", "HubClientDb.db"), "secret"));
            try
            {
                Assert.True(handler.Host.Started);
                Assert.Equal(new[] { "HubBridgeClient", "HubWinUi", "SfdAgent", "ConnectedProvisioningAgent", "TunnelClient" }.Select(c => "HubClientCert." + c).OrderBy(k => k), stored.Keys.OrderBy(k => k));
                var certificate = HubCertificate.Parser.ParseFrom(Convert.FromBase64String(stored["HubClientCert.SfdAgent"]));
                Assert.False(string.IsNullOrEmpty(certificate.ClientCert));
                Assert.True(handler.Host.Settings.Clients["Win32Agent"].RemoteAssemblyInfo.Path.Length > 0);
            }
            finally
            {
                await handler.StopAsync();
            }
        }

        [Fact]
        public async Task WithoutADatabasePassword_TheHostDoesNotStart()
        {
            var handler = services.GetRequiredService<IHostCommunicationHandler>();

            Assert.False(await handler.StartClientPlatformHostAsync(Path.Combine(folder, "Hub", "HubClientDb.db"), null));
            Assert.Null(handler.Host);
            Assert.Empty(stored);
        }

        /// <summary>
        /// No feature key is set (no Hub test client).
        /// </summary>
        private sealed class NoFeatures : IFeatureHelperInternal
        {
            public T GetFeatureKeyValue<T>(string featureKey, T defaultValue = default) => defaultValue;
            public T GetFeatureKeyValue<T>(string baseKeyPath, string featureKey, T defaultValue = default) => defaultValue;
            public bool TryGetFeatureKeyValue<T>(string featureKey, out T value) => throw new NotSupportedException();
            public bool SetFeatureKeyValue(string featureKey, object value) => throw new NotSupportedException();
            public bool SetFeatureKeyValue(string baseKeyPath, string featureKey, object value) => throw new NotSupportedException();
        }
    }
}
