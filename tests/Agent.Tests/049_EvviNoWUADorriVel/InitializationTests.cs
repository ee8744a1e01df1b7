using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Core.Provider;
using EvviNo.Hub.Common;
using EvviNo.Hub.Sdk.ClientPlatform.Api;
using EvviNo.Hub.Sdk.ClientPlatform.CommonUtilities;
using EvviNo.Hub.Win32Agent.ClientCommunication.Client;
using EvviNo.Hub.Win32Agent.DI;
using EvviNo.WUA.DorriVel.HubInitialization;
using EvviNo.WUA.DorriVel.HubInitialization.CommunicationSetting;
using Google.Protobuf;
using LanvaRen.UEM.DesiredStateManagement.Entity;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Win32;
using Storage.LiteDB.DatabaseHelper;
using VELVEREN.Win32.Agent.Entity.Ipc;
using VELVEREN.Win32.Utilities;
using VELVEREN.Win32.Utilities.FeatureHelper;
using VELVEREN.Win32.Utilities.GenericHelper;
using VELVEREN.Win32.Utilities.Hub;
using VELVEREN.Win32.Utilities.RegistryManager;
using VELVEREN.Win32.Utilities.Wrapper.Abstract;
using Xunit;

namespace Agent.Tests.DorriVel
{
    /// <summary>
    /// The Hub initialization of the service: its databases, and the communication settings a client asks
    /// for over IPC, handed to the application deployment agent through its feature keys and its flag
    /// (HKLM\SOFTWARE\LanvaRenMDM, on Mono's registry); the certificate source and the database setup are stand-ins.
    /// </summary>
    public class InitializationTests : IDisposable
    {
        private const string SfdKey = @"SOFTWARE\LanvaRenMDM";
        private readonly SfdFeatures features = new SfdFeatures();
        private readonly List<(string File, string KeyName)> databases = new List<(string, string)>();
        private readonly ServiceProvider services;

        public InitializationTests()
        {
            ClearFlag();
            services = new ServiceCollection()
                .AddLogging()
                .AddSingleton<IFeatureHelper>(features)
                .AddSingleton<IRegistryManager, RegistryManager>()
                .AddSingleton<IDateTimeProvider, DateTimeProvider>()
                .AddSingleton(StandIn<ICommunicationPrerequisites>.Of((name, args) => new HubCertificate { CaCert = "ca", ClientCert = "client:" + args[0], ClientKey = "key" }))
                .AddSingleton(StandIn<IAgentSettingsProvider>.Of((name, args) => throw new NotSupportedException(name)))
                .AddSingleton(StandIn<IProcessHelper>.Of((name, args) => throw new NotSupportedException(name)))
                .AddSingleton(StandIn<IFileSystemWrapper>.Of((name, args) => throw new NotSupportedException(name)))
                .AddSingleton(StandIn<IDatabaseSetupHelper>.Of((name, args) =>
                {
                    databases.Add(((string)args[0], (string)args[1]));
                    return true;
                }))
                .AddSingleton(StandIn<IHelper>.Of((name, args) => name == "get_DbFilePath" ? "agent.db" : name == "get_HubDbFilePath" ? "hub.db" : throw new NotSupportedException(name)))
                .AddServiceBusinessToCollection()
                .AddHostCommunicationToCollection<IWin32Agent>(StandIn<IPluginResolver>.Of((name, args) => null))
                .BuildServiceProvider();
        }

        public void Dispose()
        {
            services.Dispose();
            ClearFlag();
        }

        private IHandleCommunicationSetting Settings => services.GetRequiredService<IHandleCommunicationSetting>();

        private static IpcEntity RequestOf(string location, IpcProtocol protocol = IpcProtocol.NamedPipes) => new IpcEntity
        {
            IpcTypes = IpcTypes.UpdateHubCommunicationSetting,
            RequestObject = Convert.ToBase64String(new ClientSettingsRequest { RequestId = "req-1", Location = location, ProtocolType = protocol }.ToByteArray()),
        };

        private static void ClearFlag()
        {
            using var key = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64).CreateSubKey(SfdKey);
            key.DeleteValue("HubSettingsLastUpdated", false);
        }

        private static object Flag()
        {
            using var key = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64).OpenSubKey(SfdKey);
            return key?.GetValue("HubSettingsLastUpdated");
        }

        [Fact]
        public void Startup_SetsUpTheAgentAndHubDatabases()
        {
            services.GetRequiredService<IDatabaseInitializationHandler>().SetupAgentDatabase();

            Assert.Equal(new[] { ("agent.db", "awsecureV2"), ("hub.db", "awsecureV2") }, databases);
        }

        [Fact]
        public async Task SfdAgentsSettingsRequest_IsAnsweredInItsFeatureKeys_AndFlagged()
        {
            features.Values["HubSettingsRequestId"] = "req-1";

            Assert.True(await Settings.UpdateCommunicationSettingAsync(RequestOf("SfdAgent"), 42));

            var response = ClientSettingsResponse.Parser.ParseFrom((byte[])features.Values["Hub.Client.Settings.Response"]);
            var settings = ClientSettings.Parser.ParseFrom((byte[])features.Values["Hub.Client.Settings"]);
            Assert.Equal(("req-1", "client:SfdAgent", "EvteTo.Hub.HubHostPipe"), (response.RequestId, response.Certs.ClientCert, response.Protocol.NamedPipes.PipeName));
            Assert.Equal(("SfdAgent", "client:SfdAgent", "EvteTo.Hub.HubHostPipe"), (settings.Location, settings.Security.Certs.ClientCert, settings.Protocol.NamedPipes.PipeName));
            Assert.Null(features.Values["HubSettingsRequestId"]);
            Assert.True(DateTimeOffset.TryParse((string)Flag(), out var flagged) && DateTimeOffset.UtcNow - flagged < TimeSpan.FromMinutes(1));
        }

        [Theory]
        [InlineData(null)]
        [InlineData("req-0")]
        public async Task AResponseTheSfdAgentDidNotAskFor_IsRefused(string pendingRequestId)
        {
            features.Values["HubSettingsRequestId"] = pendingRequestId;

            Assert.False(await Settings.UpdateCommunicationSettingAsync(RequestOf("SfdAgent"), 42));

            Assert.False(features.Values.ContainsKey("Hub.Client.Settings"));
            Assert.Null(Flag());
        }

        [Fact]
        public async Task RequestsOfUnknownClients_OtherProtocols_OrWithoutRequest_AreRefused()
        {
            Assert.False(await Settings.UpdateCommunicationSettingAsync(RequestOf("Somebody"), 42));
            Assert.False(await Settings.UpdateCommunicationSettingAsync(RequestOf("Win32Agent", IpcProtocol.Grpc), 42));
            Assert.False(await Settings.UpdateCommunicationSettingAsync(new IpcEntity { IpcTypes = IpcTypes.UpdateHubCommunicationSetting }, 42));
            Assert.True(await Settings.UpdateCommunicationSettingAsync(RequestOf("Win32Agent"), 42));
        }

        /// <summary>
        /// The application deployment agent's feature keys.
        /// </summary>
        private sealed class SfdFeatures : IFeatureHelper
        {
            public Dictionary<string, object> Values { get; } = new Dictionary<string, object>();

            public T GetSfdFeatureKeyValue<T>(string featureKey, T defaultValue) => Values.TryGetValue(featureKey, out var value) ? (T)value : defaultValue;

            public bool SetSfdFeatureKeyValue(string featureKey, object value)
            {
                Values[featureKey] = value;
                return true;
            }

            public Task<bool> IsFeatureEnabledAsync(string featureKey) => throw new NotSupportedException();
            public bool IsFeatureEnabled(string featureKey) => throw new NotSupportedException();
            public bool GetFeatureKeyValue(string featureKey, bool defaultValue = false) => throw new NotSupportedException();
            public T GetFeatureKeyValue<T>(string featureKey, T defaultValue) => throw new NotSupportedException();
            public bool TryGetFeatureKeyValue<T>(string featureKey, out T value) => throw new NotSupportedException();
            public int GetFeatureModeValue(string featureModeKey) => throw new NotSupportedException();
            public bool SetFeatureKeyValue(string featureKey, object value) => throw new NotSupportedException();
            public bool IsSupportedTypeOnDsm(ResourceType resourceType) => throw new NotSupportedException();
            public bool IsResourceTypeSupportedOnServer(ResourceType resourceType) => throw new NotSupportedException();
            public Task SetSfdRefreshContentManifestFeatureFlagAsync() => throw new NotSupportedException();
        }
    }
}
