using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Text;
using System.Threading.Tasks;
using Core.Model;
using Core.Model.Baseline;
using Core.Provider;
using Core.Provider.Onboarding;
using EvviNo.Hub.DeviceManagementResources.Apps;
using EvviNo.Hub.DeviceManagementResources.DeviceDetails;
using EvviNo.Hub.DeviceManagementResources.TargetedSystemUpdates;
using EvviNo.Hub.DeviceState;
using EvviNo.Hub.DeviceState.DI;
using EvviNo.Hub.Device.Management.Models;
using EvviNo.Hub.Win32Agent.Common.FuncResult;
using EvviNo.Hub.Win32Agent.Workflow.Entities;
using LanvaRen.UEM.DesiredStateManagement.Messaging.Contracts.Onboarding;
using LanvaRen.UEM.TimeWindow.Entities;
using LanvaRen.UEM.TimeWindow.Services;
using LanvaRen.UEM.WorkflowEngine.Enums;
using LanvaRen.UEM.WorkflowEngine.Interfaces.DeviceState;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using Newtonsoft.Json.Linq;
using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.Agent.Entity.Interrogator.CustomQuery;
using VELVEREN.Win32.Agent.Entity.Profiles;
using VELVEREN.Win32.BaselineGPO.Interface;
using VELVEREN.Win32.Unified.Handlers;
using VELVEREN.Win32.Unified.Profiles;
using VELVEREN.Win32.Unified.Rest;
using VELVEREN.Win32.Utilities.DeviceSettingsProvider;
using VELVEREN.Win32.Utilities.GenericHelper;
using VELVEREN.Win32.Utilities.RegistryManager;
using VELVEREN.Win32.Utilities.TSU;
using Xunit;

namespace Agent.Tests.DeviceState
{
    public class DeviceStateTests
    {
        private static readonly Guid DeviceUuid = Guid.NewGuid();

        [Fact]
        public async Task Device_state_through_the_registration_holds_the_asked_segments()
        {
            var world = new World();
            var state = await world.Provider().GetManyDevicesAsync(new[] { DeviceUuid }, DeviceContext.DeviceOnly, "application", "workflow", "time_window", "profile");

            Assert.Equal(DeviceUuid, state["uuid"].ToObject<Guid>());
            Assert.Equal("WIN_RT", (string)state["type"]);
            Assert.Equal("PC-1", (string)state["segments"]["default_attribute"]["attributes"]["device_name"]);
            Assert.Equal("com.app.one", (string)state["segments"]["application"]["attributes"]["managed_apps"][0]["bundle_identifier"]);
            Assert.Equal("wf", (string)state["segments"]["workflow"]["attributes"]["workflows"][0]["name"]);
            Assert.Equal("ActionNotApplicable", (string)state["segments"]["time_window"]["attributes"]["time_windows"][0]["status"]);
            Assert.Equal("p1", (string)state["segments"]["profile"]["attributes"]["profiles"][0]["profile_uuid"]);
            Assert.Null(state["segments"]["sensor"]);
        }

        [Fact]
        public async Task Device_context_and_mdm_only_mode_narrow_what_is_read()
        {
            var world = new World { Behaviour = AgentBehaviourType.SINGLE_MODE_MDM_ONLY };
            await world.Provider().GetManyDevicesAsync(new[] { DeviceUuid }, DeviceContext.DeviceOnly, "profile");
            Assert.Equal(new object[] { "S-1-5-21-1", true, true }, world.ProfileArgs);

            world = new World();
            await world.Provider().GetManyDevicesAsync(new[] { DeviceUuid }, DeviceContext.DeviceAndUser, "profile");
            Assert.Equal(new object[] { "S-1-5-21-1", false, false }, world.ProfileArgs);
        }

        [Fact]
        public async Task Apps_are_joined_with_managed_apps_and_keep_the_newest_version()
        {
            var world = new World();
            world.Installed.Add(new ApplicationData { BundleIdentifier = "{PRODUCT-1}", Version = "1.0", Name = "one" });
            world.Installed.Add(new ApplicationData { BundleIdentifier = "com.dup", Version = "2.0", Name = "dup new" });
            world.Installed.Add(new ApplicationData { BundleIdentifier = "com.dup", Version = "10.0", Name = "dup newest" });
            world.Managed.Add(new ManagedApp { BundleIdentifier = "com.app.two", ProductCode = "{PRODUCT-2}", Version = "3.0", Name = "Two" });

            var state = await world.Provider().GetManyDevicesAsync(new[] { DeviceUuid }, DeviceContext.DeviceAndUser, "application");
            var apps = state["segments"]["application"]["attributes"]["apps"].ToDictionary(a => (string)a["bundle_identifier"], a => a);

            Assert.Equal(new[] { "com.app.one", "com.dup", "com.app.two" }, apps.Keys);
            Assert.Equal("10.0", (string)apps["com.dup"]["version"]);
            Assert.Equal("two", (string)apps["com.app.two"]["name"]);
        }

        [Fact]
        public async Task Sensors_are_typed_by_data_type_and_unparsable_ones_dropped()
        {
            var world = new World();
            world.Sensors.Add(new CustomQuerySampleInfo { Name = "count", DataType = "integer", Value = "42" });
            world.Sensors.Add(new CustomQuerySampleInfo { Name = "on", DataType = "Boolean", Value = "true" });
            world.Sensors.Add(new CustomQuerySampleInfo { Name = "when", DataType = "datetime", Value = "1970-01-01T00:00:01Z" });
            world.Sensors.Add(new CustomQuerySampleInfo { Name = "bad", DataType = "integer", Value = "many" });
            world.Sensors.Add(new CustomQuerySampleInfo { Name = "text", DataType = "string", Value = "7" });

            var state = await world.Provider().GetManyDevicesAsync(new[] { DeviceUuid }, DeviceContext.DeviceAndUser, "sensor");
            var sensors = state["segments"]["sensor"]["attributes"]["sensors"].ToDictionary(s => (string)s["name"], s => s["value"]);

            Assert.Equal(new[] { "count", "on", "when", "text" }, sensors.Keys);
            Assert.Equal(JTokenType.Integer, sensors["count"].Type);
            Assert.True((bool)sensors["on"]);
            Assert.Equal(1000L, (long)sensors["when"]);
            Assert.Equal("7", (string)sensors["text"]);
        }

        [Fact]
        public async Task Unknown_segments_and_several_devices_are_refused()
        {
            var provider = new World().Provider();
            await Assert.ThrowsAsync<ArgumentException>(() => provider.GetManyDevicesAsync(new[] { DeviceUuid }, DeviceContext.DeviceOnly, "firmware"));
            await Assert.ThrowsAsync<ArgumentException>(() => provider.GetManyDevicesAsync(new[] { DeviceUuid, Guid.NewGuid() }, DeviceContext.DeviceOnly, "workflow"));
        }

        [Fact]
        public void Onboarding_detail_is_kept_and_an_older_one_ignored()
        {
            // A detail a run before this one kept (as newer) stays out of the way.
            Microsoft.Win32.Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\LanvaRen\Onboarding", false);
            var store = new World().Services().GetRequiredService<IOnboardingDetailProvider>();
            var now = DateTimeOffset.UtcNow;
            store.SetOnboardingDetail(new OnboardingDetail { Status = OnboardingStatus.IN_PROGRESS, StartedAt = now, UpdatedAt = now });
            store.SetOnboardingDetail(new OnboardingDetail { Status = OnboardingStatus.FAILED, StartedAt = now, UpdatedAt = now.AddMinutes(-1) });

            var detail = store.GetOnboardingDetail();
            Assert.Equal(OnboardingStatus.IN_PROGRESS, detail.Status);
            Assert.Equal(now, detail.UpdatedAt);

            store.SetOnboardingDetail(new OnboardingDetail { Status = OnboardingStatus.COMPLETED, StartedAt = now, UpdatedAt = now.AddMinutes(1) });
            Assert.Equal(OnboardingStatus.COMPLETED, store.GetOnboardingDetail().Status);
        }

        [Fact]
        public async Task Onboarding_sample_is_posted_to_the_device_gateway()
        {
            string url = null, body = null;
            var status = HttpStatusCode.OK;
            var rest = new Fake<IUemSecureRestClient>().On("PostAsByteArrayAsync", a =>
            {
                url = (string)a[0];
                body = Encoding.UTF8.GetString((byte[])a[1]);
                return Task.FromResult(new HttpResponseMessage(status));
            });
            var helper = new Fake<IHelper>().On("GetServerName", _ => "uem.test");
            var reporter = new OnboardingSampleReporter(rest.Object, helper.Object, NullLogger<OnboardingSampleReporter>.Instance);
            var detail = new OnboardingDetail { Status = OnboardingStatus.IN_PROGRESS };

            Assert.True(await reporter.ReportOnboardingDetailSampleAsync(DeviceUuid, detail));
            Assert.Equal("https://uem.test/devicesgateway/device-samples/v1/devices/" + DeviceUuid, url);
            var sample = JObject.Parse(body);
            Assert.Equal(DeviceUuid, sample["device_uuid"].ToObject<Guid>());
            Assert.Equal(LanvaRen.UEM.DeviceSampling.Models.Enumerations.OnboardingStatus.InProgress,
                sample["system_information"]["onboarding_status"].ToObject<LanvaRen.UEM.DeviceSampling.Models.Enumerations.OnboardingStatus>());

            status = HttpStatusCode.BadRequest;
            Assert.False(await reporter.ReportOnboardingDetailSampleAsync(DeviceUuid, detail));
        }

        /// <summary>The services the device state reads from, as the agent registers them.</summary>
        private sealed class World
        {
            public AgentBehaviourType Behaviour = AgentBehaviourType.Windows10WithOMADM;
            public readonly List<ApplicationData> Installed = new List<ApplicationData>();
            public readonly List<ManagedApp> Managed = new List<ManagedApp> { new ManagedApp { BundleIdentifier = "com.app.one", ProductCode = "{PRODUCT-1}", Version = "1.0", Name = "One" } };
            public readonly List<CustomQuerySampleInfo> Sensors = new List<CustomQuerySampleInfo>();
            public object[] ProfileArgs;

            public IServiceProvider Services()
            {
                var services = new ServiceCollection().AddLogging();
                services.AddSingleton<IRegistryManager, RegistryManager>();
                services.AddSingleton(new Fake<IDeviceSettingsProvider>().On("ProvideDeviceSettingsAsync", _ => Task.FromResult(new DeviceSettings { UserSid = "S-1-5-21-1", UserUuid = Guid.NewGuid().ToString() })).Object);
                services.AddSingleton(new Fake<IUnifiedHandler>().On("GetAgentBehaviourTypeAsync", _ => Task.FromResult(Behaviour)).Object);
                services.AddSingleton(new Fake<IDeviceDetailsProvider>().On("GetDeviceInformation", _ => new Dictionary<string, object> { { "device_name", "PC-1" } }).Object);
                services.AddSingleton(new Fake<IManagedApplicationProvider>().On("GetAppsAsync", _ => Task.FromResult(Result.Ok<IList<ManagedApp>>(Managed))).Object);
                services.AddSingleton(new Fake<IApplicationDataProvider>().On("GetApplicationsAsync", _ => Task.FromResult<IEnumerable<ApplicationData>>(Installed)).Object);
                services.AddSingleton(new Fake<ICustomQueryProvider>().On("GetAllForFullSampleAsync", _ => Task.FromResult((Sensors, false))).Object);
                services.AddSingleton(new Fake<IWorkflowStatusProvider>().On("GetAllWorkflowStatusAsync", _ => Task.FromResult(new List<WorkflowStatusModel> { new WorkflowStatusModel { WorkflowUuid = "w1", WorkflowName = "wf", Version = "1", Status = "COMPLETED" } })).Object);
                services.AddSingleton(new Fake<ITimeWindowService>().On("GetAllAsync", _ => Task.FromResult<ICollection<DeviceTimeWindow>>(new List<DeviceTimeWindow> { new DeviceTimeWindow { TimeWindowUuid = Guid.NewGuid(), Name = "tw", Version = "2" } })).Object);
                services.AddSingleton(new Fake<IProfileStatusReader>().On("GetProfilesAsync", a => { ProfileArgs = a; return Task.FromResult<ICollection<DeviceStateProfileEntity>>(new List<DeviceStateProfileEntity> { new DeviceStateProfileEntity { ProfileUuid = "p1" } }); }).Object);
                services.AddSingleton(new Fake<ITargetedSystemUpdateProvider>().Object);
                services.AddSingleton(new Fake<ITargetedSystemUpdateUtility>().Object);
                services.AddSingleton(new Fake<IBaselineStatusService>().Object);
                services.AddDeviceState();
                return services.BuildServiceProvider();
            }

            public IDeviceStateProvider Provider() => Services().GetRequiredService<IDeviceStateProvider>();
        }

        /// <summary>An interface answered by the given functions; any other call fails the test.</summary>
        private sealed class Fake<T> : RealProxy where T : class
        {
            private readonly Dictionary<string, Func<object[], object>> answers = new Dictionary<string, Func<object[], object>>();

            public Fake() : base(typeof(T)) { }

            public T Object => (T)GetTransparentProxy();

            public Fake<T> On(string method, Func<object[], object> answer)
            {
                answers[method] = answer;
                return this;
            }

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                return answers.TryGetValue(call.MethodName, out var answer)
                    ? new ReturnMessage(answer(call.Args), null, 0, call.LogicalCallContext, call)
                    : new ReturnMessage(new InvalidOperationException("not used here: " + call.MethodName), call);
            }
        }
    }
}
