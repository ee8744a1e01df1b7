using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Threading.Tasks;
using Core.Business;
using Core.Model;
using EvviNo.Hub.Common.Enums;
using EvviNo.Hub.Win32Agent.DI;
using EvviNo.Hub.Win32Agent.IntelCloudIntegration;
using EvviNo.Hub.Win32Agent.IntelCloudIntegration.DI;
using Intel.Ccs.Client.Modules;
using LanvaRen.UEM.SchemaRegistry.V1.Uem;
using Microsoft.Extensions.DependencyInjection;
using VELVEREN.Win32.Utilities.DeviceEventPublisherContract;
using VELVEREN.Win32.Utilities.FeatureHelper;
using VELVEREN.Win32.Utilities.GenericHelper;
using VELVEREN.Win32.Utilities.RegistryManager;
using Xunit;

namespace Agent.Tests.IntelCloudIntegration
{
    /// <summary>
    /// The Intel cloud integration as the agent registers it: the wrapper factory and the helper that runs the Intel modules.
    /// </summary>
    public class IntelCloudIntegrationTests
    {
        private const string ProvisionedKey = @"SOFTWARE\LANVAREN\IsIntelDeviceProvisioned";

        private readonly SettingsStore settings = new SettingsStore();

        private readonly EventRecorder events = new EventRecorder();

        [Fact]
        public async Task MockedDevice_IsProvisionedAndUnprovisionedInTheRegistry()
        {
            using (var services = Services(mockDeviceManagement: true))
            {
                var wrapper = services.GetRequiredService<IIntelClientWrapperFactory>().CreateIntelClientWrapper();
                var registry = services.GetRequiredService<IRegistryManager>();

                Assert.IsType<IntelClientMockWrapper>(wrapper);
                Assert.True(await wrapper.ProvisionAsync(new IntelProvisioningParameters { ClientId = "hub-client", DeviceId = "tenant.device.001" }));
                Assert.True(registry.CheckKeyExists(ProvisionedKey));
                Assert.Equal(IntelExecutionResultType.Success, (await wrapper.ExecuteAsync()).Result);

                Assert.True(await wrapper.UnprovisionAsync());
                Assert.False(registry.CheckKeyExists(ProvisionedKey));
            }
        }

        [Fact]
        public async Task RealDevice_UsesTheClientLibrary_WhichKnowsNoProvisioningYet()
        {
            using (var services = Services(mockDeviceManagement: false))
            {
                var wrapper = services.GetRequiredService<IIntelClientWrapperFactory>().CreateIntelClientWrapper();

                Assert.IsType<IntelClientWrapper>(wrapper);
                Assert.Equal(IntelExecutionResultType.NotProvisioned, (await wrapper.ExecuteAsync()).Result);
                Assert.False(await wrapper.ProvisionAsync(new IntelProvisioningParameters { ClientId = "hub-client", DeviceId = "device-001" }));
                Assert.Equal(string.Empty, await wrapper.GetJsonAsync());
            }
        }

        [Fact]
        public async Task RealDevice_ProvisionsAgainstTheCloudTheParametersName()
        {
            using (var cloud = new IntelCcsCloud.IntelCcsCloudStandIn("hub-client", "device-user", "s3cret"))
            using (var services = Services(mockDeviceManagement: false))
            {
                var wrapper = services.GetRequiredService<IIntelClientWrapperFactory>().CreateIntelClientWrapper();

                Assert.True(await wrapper.ProvisionAsync(new IntelProvisioningParameters { ClientId = "hub-client", UserName = "device-user", Password = "s3cret", DeviceId = "tenant.device.001", ApiUrl = cloud.BaseUrl }));
                Assert.True(await wrapper.UnprovisionAsync());
            }
        }

        [Fact]
        public async Task DiscoveryCheck_KeepsTheDiscoveryJson_OnlyWhenThereIsOne()
        {
            var wrapper = new RecordingWrapper { DiscoveryJson = string.Empty };
            using (var services = Services(mockDeviceManagement: false, wrapper))
            {
                var helper = services.GetRequiredService<IIntelClientHelper>();

                await helper.ExecuteIntelModulesHandlerAsync("IntelDiscoveryCheck");
                Assert.Null(await settings.GetSettingsAsync("IntelClientDiscoveryResult"));

                wrapper.DiscoveryJson = "{\"Amt\":{\"AMTEnabled\":true}}";
                await helper.ExecuteIntelModulesHandlerAsync("intelDiscoveryCheck");
                Assert.Equal(wrapper.DiscoveryJson, (await settings.GetSettingsAsync("IntelClientDiscoveryResult")).Value);
            }
        }

        [Fact]
        public async Task ClientInfo_RunsGetInfoOnTheClientModule_AndReportsEachFailedModule()
        {
            var failedModule = Guid.NewGuid();
            var wrapper = new RecordingWrapper
            {
                Result = new IntelExecutionResult
                {
                    Result = IntelExecutionResultType.PartialSuccess,
                    ModuleExecutionResults = new[]
                    {
                        new IntelModuleExecutionResult { ModuleId = Guid.NewGuid(), Success = true },
                        new IntelModuleExecutionResult { ModuleId = failedModule, Success = false, ResultDetails = "AMT is disabled" },
                    }
                }
            };
            using (var services = Services(mockDeviceManagement: false, wrapper))
            {
                await services.GetRequiredService<IIntelClientHelper>().ExecuteIntelModulesHandlerAsync("IntelClientInfo");
            }

            var parameters = Assert.Single(wrapper.Parameters);
            Assert.Equal("getinfo", parameters.GetProperties("C2CClientModule").GetValue("cmd"));
            var published = Assert.Single(events.Published);
            Assert.Equal(DeviceEventTypes.IntelEnrollment, published.Type);
            Assert.Equal("AMT is disabled", published.Description);
            Assert.Equal(failedModule.ToString(), published.Attributes["IntelChipToCloudModuleId"]);
        }

        [Fact]
        public async Task ExecuteModules_RunsTheModulesOnce_WhenTheySucceed()
        {
            var wrapper = new RecordingWrapper
            {
                Result = new IntelExecutionResult { Result = IntelExecutionResultType.Success, ModuleExecutionResults = new IntelModuleExecutionResult[0] }
            };
            using (var services = Services(mockDeviceManagement: false, wrapper))
            {
                await services.GetRequiredService<IIntelClientHelper>().ExecuteModulesAsync();
            }

            Assert.Equal(1, wrapper.Executions);
            Assert.Empty(events.Published);
        }

        private ServiceProvider Services(bool mockDeviceManagement, IIntelClientWrapper wrapper = null)
        {
            var services = new ServiceCollection().AddLogging();
            services.AddSingleton<IFeatureHelperInternal>(new FeatureFlags(mockDeviceManagement));
            services.AddSingleton<IAgentSettingBusiness>(settings);
            services.AddSingleton<IDeviceEventsPublisherToConsole>(events);
            services.AddSingleton((IHelper)new HelperStandIn().GetTransparentProxy());
            if (wrapper != null)
            {
                services.AddSingleton<IIntelClientWrapperFactory>(new WrapperFactory(wrapper));
            }

            services.AddWin32UtilitiesCore();
            services.AddIntelCloudServicesToCollection();
            return services.BuildServiceProvider();
        }

        /// <summary>
        /// The agent's helper where the helper takes the process's own word (the agent's Helper reads Windows paths when it loads).
        /// </summary>
        private sealed class HelperStandIn : RealProxy
        {
            public HelperStandIn()
                : base(typeof(IHelper))
            {
            }

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                if (call.MethodName != nameof(IHelper.Is64BitProcess))
                {
                    return new ReturnMessage(new NotSupportedException(call.MethodName), call);
                }

                return new ReturnMessage(Environment.Is64BitProcess, null, 0, call.LogicalCallContext, call);
            }
        }

        private sealed class RecordingWrapper : IIntelClientWrapper
        {
            public IntelExecutionResult Result { get; set; }

            public string DiscoveryJson { get; set; }

            public int Executions { get; private set; }

            public List<ExecuteParameters> Parameters { get; } = new List<ExecuteParameters>();

            public Task<IntelExecutionResult> ExecuteAsync()
            {
                Executions++;
                return Task.FromResult(Result);
            }

            public Task<IntelExecutionResult> ExecuteAsync(ExecuteParameters executeParameters)
            {
                Parameters.Add(executeParameters);
                return Task.FromResult(Result);
            }

            public Task<string> GetJsonAsync() => Task.FromResult(DiscoveryJson);

            public Task<bool> ProvisionAsync(IntelProvisioningParameters parameter) => Task.FromResult(true);

            public Task<bool> UnprovisionAsync() => Task.FromResult(true);
        }

        private sealed class WrapperFactory : IIntelClientWrapperFactory
        {
            private readonly IIntelClientWrapper wrapper;

            public WrapperFactory(IIntelClientWrapper wrapper) => this.wrapper = wrapper;

            public IIntelClientWrapper CreateIntelClientWrapper() => wrapper;
        }

        private sealed class EventRecorder : IDeviceEventsPublisherToConsole
        {
            public List<(DeviceEventTypes Type, string Description, Dictionary<string, string> Attributes)> Published { get; } =
                new List<(DeviceEventTypes, string, Dictionary<string, string>)>();

            public Task PublishEventAsync(DeviceEventTypes eventType, string eventDescription, Dictionary<string, string> extraAttributes = null)
            {
                Published.Add((eventType, eventDescription, extraAttributes));
                return Task.CompletedTask;
            }

            public Task<bool> PublishEventAsync(IEnumerable<EventLog> eventLogs) => throw new NotSupportedException();
        }

        private sealed class SettingsStore : IAgentSettingBusiness
        {
            private readonly Dictionary<string, AgentSettingModel> items = new Dictionary<string, AgentSettingModel>();

            public Task<AgentSettingModel> GetSettingsAsync(string key) =>
                Task.FromResult(items.TryGetValue(key, out var setting) ? setting : null);

            public Task<bool> SaveAgentSettingAsync(AgentSettingModel agentSetting)
            {
                items[agentSetting.Key] = agentSetting;
                return Task.FromResult(true);
            }

            public Task<bool> DeleteAgentSettingAsync(string key) => throw new NotSupportedException();
            public Task<bool> DeleteAgentSettingsAsync(IList<string> settingkeys) => throw new NotSupportedException();
            public Task<AgentSettingModel[]> GetAllSettingsAsync() => throw new NotSupportedException();
            public Task<Dictionary<string, string>> GetSettingsAsync(string[] keys) => throw new NotSupportedException();
            public Task<bool> SaveAgentSettingAsync(IList<AgentSettingModel> agentSettings) => throw new NotSupportedException();
        }

        /// <summary>
        /// The device-management mock flag as the agent's feature helper hands it out.
        /// </summary>
        private sealed class FeatureFlags : IFeatureHelperInternal
        {
            private readonly bool mockDeviceManagement;

            public FeatureFlags(bool mockDeviceManagement) => this.mockDeviceManagement = mockDeviceManagement;

            public bool TryGetFeatureKeyValue<T>(string featureKey, out T value)
            {
                var found = featureKey == "Feature.MockDeviceManagement";
                value = found ? (T)(object)mockDeviceManagement : default;
                return found;
            }

            public T GetFeatureKeyValue<T>(string featureKey, T defaultValue = default) => TryGetFeatureKeyValue<T>(featureKey, out var value) ? value : defaultValue;

            public T GetFeatureKeyValue<T>(string baseKeyPath, string featureKey, T defaultValue = default) => GetFeatureKeyValue(featureKey, defaultValue);

            public bool SetFeatureKeyValue(string featureKey, object value) => throw new NotSupportedException();

            public bool SetFeatureKeyValue(string baseKeyPath, string featureKey, object value) => throw new NotSupportedException();
        }
    }
}
