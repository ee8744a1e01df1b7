using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Threading.Tasks;
using Core.Business;
using Core.Model;
using EvviNo.Hub.Win32Agent.AppXBusiness.DI;
using EvviNo.Hub.Win32Agent.CbLauncherIntegration;
using EvviNo.Hub.Win32Agent.CbLauncherIntegration.Execution;
using EvviNo.Hub.Win32Agent.CbLauncherIntegration.Settings;
using EvviNo.Hub.Win32Agent.Common.Rest;
using EvviNo.Hub.Win32Agent.DI;
using Microsoft.Extensions.DependencyInjection;
using VELVEREN.Win32.Utilities;
using VELVEREN.Win32.Utilities.GenericHelper;
using VELVEREN.Win32.Utilities.ProcessStartHelper;
using VELVEREN.Win32.Utilities.RegistryManager;
using Xunit;

namespace Agent.Tests.CbLauncherIntegration
{
    /// <summary>
    /// The launcher integration as the agent registers it (AddCbLauncherIntegration over the Win32 utilities),
    /// against Mono's registry and files; the launcher program is a stand-in that records its command line
    /// and writes the install status where the real one does.
    /// </summary>
    public class CbLauncherIntegrationTests : IDisposable
    {
        private const string LauncherKey = @"SOFTWARE\EvteTo, Inc.\CbLauncher";
        private const string MsiUrl = "https://sensor.local/pkg.msi";
        private const string ConfigUrl = "https://sensor.local/cfg.ini";

        private readonly string root = Path.Combine(Path.GetTempPath(), "cbl-" + Guid.NewGuid().ToString("N"));
        private readonly SettingsStore settings = new SettingsStore();
        private readonly Dictionary<string, HttpStatusCode> heads = new Dictionary<string, HttpStatusCode>();
        private readonly Queue<string> launcherStatuses = new Queue<string>();
        private readonly List<string> launches = new List<string>();
        private readonly ServiceProvider services;

        public CbLauncherIntegrationTests()
        {
            Directory.CreateDirectory(Path.Combine(root, "agent", "EvteTo Tools"));
            File.WriteAllText(Path.Combine(root, "agent", "EvteTo Tools", "cblauncher.exe"), "launcher");
            Environment.SetEnvironmentVariable("ProgramW6432", Path.Combine(root, "pf"));

            var collection = new ServiceCollection().AddLogging();
            collection.AddSingleton<IAgentSettingBusiness>(settings);
            collection.AddSingleton((IRestClient)new StandIn(typeof(IRestClient), call =>
                new HttpResponseMessage(heads.TryGetValue((string)call.Args[0], out var code) ? code : HttpStatusCode.NotFound)).GetTransparentProxy());
            collection.AddSingleton((IHelper)new StandIn(typeof(IHelper), call =>
                call.MethodName == "get_InstallPath" ? (object)Path.Combine(root, "agent") : File.ReadAllText((string)call.Args[0])).GetTransparentProxy());
            collection.AddTransient(sp => (IAwProcess)new StandIn(typeof(IAwProcess), call => Launcher(call, sp.GetRequiredService<IRegistryManager>())).GetTransparentProxy());
            collection.AddWin32UtilitiesCore();
            collection.AddCbLauncherIntegration();
            collection.AddTransient<ISuspendResumeNotificationWrapper, NoPowerEvents>();
            services = collection.BuildServiceProvider();
        }

        private IRegistryManager Registry => services.GetRequiredService<IRegistryManager>();

        public void Dispose()
        {
            Registry.DeleteSubKeyTree(LauncherKey, false);
            services.Dispose();
            Directory.Delete(root, true);
        }

        [Fact]
        public async Task SaveSensorUrls_StoresCheckedLinksAndDropsTheOldStatus()
        {
            heads[MsiUrl] = HttpStatusCode.OK;
            heads[ConfigUrl] = HttpStatusCode.OK;
            settings.Items["CbSensorInstallStatus"] = "3016";

            await services.GetRequiredService<ICbLauncherSettings>().SaveCbSensorURLsAsync(MsiUrl, ConfigUrl);

            Assert.Equal(MsiUrl, settings.Items["silentenrollment.cbsensorurl"]);
            Assert.Equal(ConfigUrl, settings.Items["silentenrollment.cbsensorconfigurl"]);
            Assert.False(settings.Items.ContainsKey("CbSensorInstallStatus"));
        }

        [Fact]
        public async Task SaveSensorUrls_ConfigLinkNotAnswering_StoresNothing()
        {
            heads[MsiUrl] = HttpStatusCode.OK;
            heads[ConfigUrl] = HttpStatusCode.Redirect;

            await services.GetRequiredService<ICbLauncherSettings>().SaveCbSensorURLsAsync(MsiUrl, ConfigUrl);

            Assert.Empty(settings.Items);
        }

        [Fact]
        public async Task InstallSensor_CopiesAndRunsTheLauncher_AndSavesTheStatusItWrote()
        {
            launcherStatuses.Enqueue("3027");

            await services.GetRequiredService<ICbLauncherExecutionHelper>().StartCbLauncherInstallSensorAsync(MsiUrl, "https://sensor.local/c\"fg", 300000, 10);

            var launch = Assert.Single(launches);
            Assert.EndsWith("cblauncher.exe --installtype LORDADEX --installtask SENSOR_INSTALL --pkgurl \"" + MsiUrl + "\" --cfgurl \"https://sensor.local/c%22fg\"", launch);
            Assert.True(File.Exists(launch.Substring(0, launch.IndexOf(" --", StringComparison.Ordinal))));
            Assert.Equal("3027", settings.Items["CbSensorInstallStatus"]);
        }

        [Fact]
        public void Cleanup_RunsTheLauncherCleanupTask()
        {
            launcherStatuses.Enqueue("3027");

            services.GetRequiredService<ICbLauncherExecutionHelper>().StartCbLauncherCleanup(300000);

            Assert.EndsWith("cblauncher.exe --installtype LORDADEX --installtask CLEANUP", Assert.Single(launches));
        }

        [Fact]
        public async Task Resilience_StoredLinksWithoutStatus_StartTheLauncher_ButNotAfterSuccess()
        {
            heads[MsiUrl] = HttpStatusCode.OK;
            heads[ConfigUrl] = HttpStatusCode.OK;
            settings.Items["silentenrollment.cbsensorurl"] = MsiUrl;
            settings.Items["silentenrollment.cbsensorconfigurl"] = ConfigUrl;
            launcherStatuses.Enqueue("3027");
            var resilience = services.GetRequiredService<CbLauncherResilience>();

            await resilience.CheckAndStartCbLauncherAsync();
            await resilience.CheckAndStartCbLauncherAsync();

            Assert.Single(launches);
            Assert.Equal("3027", settings.Items["CbSensorInstallStatus"]);
        }

        /// <summary>
        /// The launcher program: records what it was started with and writes its install status.
        /// </summary>
        private object Launcher(IMethodCallMessage call, IRegistryManager registry)
        {
            switch (call.MethodName)
            {
                case "Start":
                    var info = (ProcessStartInfo)call.Args[0];
                    launches.Add(info.FileName + info.Arguments);
                    registry.SetValue<string>(LauncherKey, "Cb.InstallStatus", launcherStatuses.Dequeue());
                    return true;
                case "WaitForExit":
                case "get_HasExited":
                    return true;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Windows' suspend/resume notification (Powrprof) stands outside Mono: this one never fires.
        /// </summary>
        private sealed class NoPowerEvents : ISuspendResumeNotificationWrapper
        {
            public event SuspendResumeNotificationWrapper.DeviceNotifyCallbackRoutine SuspendResumeNotificationUpdated { add { } remove { } }

            public void Dispose()
            {
            }
        }

        private sealed class StandIn : RealProxy
        {
            private readonly Func<IMethodCallMessage, object> answer;

            public StandIn(Type type, Func<IMethodCallMessage, object> answer)
                : base(type) => this.answer = answer;

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                var result = call.MethodName.StartsWith("HeadAsync", StringComparison.Ordinal)
                    ? Task.FromResult((HttpResponseMessage)answer(call))
                    : answer(call);
                return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
            }
        }

        private sealed class SettingsStore : IAgentSettingBusiness
        {
            public Dictionary<string, string> Items { get; } = new Dictionary<string, string>();

            public Task<AgentSettingModel> GetSettingsAsync(string key) =>
                Task.FromResult(Items.TryGetValue(key, out var value) ? new AgentSettingModel { Key = key, Value = value } : null);

            public Task<bool> SaveAgentSettingAsync(AgentSettingModel agentSetting)
            {
                Items[agentSetting.Key] = agentSetting.Value;
                return Task.FromResult(true);
            }

            public Task<bool> SaveAgentSettingAsync(IList<AgentSettingModel> agentSettings) =>
                Task.FromResult(agentSettings.All(setting => SaveAgentSettingAsync(setting).Result));

            public Task<bool> DeleteAgentSettingAsync(string key) => Task.FromResult(Items.Remove(key));

            public Task<bool> DeleteAgentSettingsAsync(IList<string> settingkeys) => throw new NotSupportedException();

            public Task<AgentSettingModel[]> GetAllSettingsAsync() => throw new NotSupportedException();

            public Task<Dictionary<string, string>> GetSettingsAsync(string[] keys) => throw new NotSupportedException();
        }
    }
}
