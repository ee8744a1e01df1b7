using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using Agent.Tests.SdkConsole;
using CustomQueryDetailModel = Core.Model.CustomQueryDetailModel;
using Core.Provider;
using EvviNo.Hub.Win32Agent.DI;
using EvviNo.WUA.DeviceSensor.Business;
using EvviNo.WUA.DeviceSensor.Business.DeviceSensorSampleSender;
using EvviNo.WUA.DeviceSensor.Business.DI;
using EvviNo.WUA.DeviceSensor.Business.Interfaces;
using EvviNo.Hub.Device.Management.WinMock.Extensions;
using Microsoft.Extensions.DependencyInjection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using Newtonsoft.Json.Linq;
using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.Agent.Entity.DeviceSensors;
using VELVEREN.Win32.Agent.Entity.Interrogator.CustomQuery;
using VELVEREN.Win32.Unified.API;
using VELVEREN.Win32.Unified.Handlers;
using VELVEREN.Win32.Utilities;
using VELVEREN.Win32.Utilities.GenericHelper;
using Xunit;

namespace Agent.Tests.WuaDeviceSensorBusiness
{
    /// <summary>
    /// The device sensor business as the agent registers it; the sensor registry keys live in
    /// Mono's registry, the server is a recording API wrapper.
    /// </summary>
    public class DeviceSensorBusinessTests
    {
        private const string UserSid = "S-1-5-21-1000";

        /// <summary>
        /// The agent helper as far as the sample gateway reads it (the server name); any other
        /// member throws.
        /// </summary>
        private class HelperStandIn : RealProxy
        {
            public HelperStandIn() : base(typeof(IHelper)) { }

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                return call.MethodName == nameof(IHelper.GetServerName)
                    ? new ReturnMessage("uem.test", null, 0, call.LogicalCallContext, call)
                    : new ReturnMessage(new NotSupportedException(call.MethodName), call);
            }
        }

        private class Scheduler : IWin32TaskScheduler
        {
            public event Func<Win32AgentContext, Task> OnWin32AgentEvent;
            public event Func<Task> ResetBusinessThreads;
            public IObservable<Win32AgentContext> AgentContext { get; } = new Subject<Win32AgentContext>();
            public CancellationToken Cancellation => CancellationToken.None;
            public ManualResetEvent ContinueUpgradeEvent { get; } = new ManualResetEvent(true);
            public ManualResetEvent AgentEnrolledEvent { get; } = new ManualResetEvent(true);
            public Task Raise(Win32AgentEvent agentEvent) => OnWin32AgentEvent(new Win32AgentContext { Event = agentEvent });
        }

        private class Facade : IDeviceSensorFacade
        {
            public List<(CustomQueryEvent Event, string UserSid, bool DeviceContextOnly)> Evaluated { get; } = new List<(CustomQueryEvent, string, bool)>();
            public Task EvaluateCustomQueryBasedOnEventAsync(CustomQueryEvent customQueryEvent, string userSid, bool deviceContextOnly)
            {
                Evaluated.Add((customQueryEvent, userSid, deviceContextOnly));
                return Task.CompletedTask;
            }
            public Task SyncSensorMetadataAsync(string userSid, bool deviceContextOnly) => Task.CompletedTask;
            public Task ProcessDeviceSensorSampleAsync(string userSid, bool deviceContextOnly, IList<CustomQueryDetailModel> customerQueryModel = null) => Task.CompletedTask;
            public Task ProcessPartialSensorSampleAsync(string userSid, bool deviceContextOnly) => Task.CompletedTask;
            public Task ProcessFullSensorSampleAsync(string userSid, bool deviceContextOnly) => Task.CompletedTask;
            public Task ProcessSensorsByUuidAsync(IEnumerable<string> sensorUuids, string userSid, bool deviceContextOnly) => Task.CompletedTask;
        }

        private class UserContext : ISensorUserContextProvider
        {
            public Task<SensorUserContext> GetSensorUserContextAsync() => Task.FromResult(new SensorUserContext(UserSid, false, "user-uuid"));
        }

        private class Device : IUnifiedHandler
        {
            public Task<string> FetchDeviceUdidAsync() => Task.FromResult("UDID1");
            public Task<string> FetchHMacKeyAsync() => Task.FromResult("hmac");
            public string GetBundleId() => "bundle";
            public void InvalidateCachedDeviceUDID() { }
            public void CacheHmacToken(string hmacToken) { }
            public Task<string> FetchDeviceUuidAsync() => Task.FromResult("uuid");
            public Task ForceDmCheckInAsync() => Task.CompletedTask;
            public Task<AgentBehaviourType> GetAgentBehaviourTypeAsync() => Task.FromResult(default(AgentBehaviourType));
            public SampleType GetDefaultSampleType() => default;
            public int GetDeviceType() => 0;
            public PlatformType GetPlatformType() => default;
            public bool IsCommandPostAckRequired(DeviceQueueCommandType type) => false;
            public bool IsCommandPreAckRequired(DeviceQueueCommandType type) => false;
            public Task ReconcileDeviceUdidAsync() => Task.CompletedTask;
        }

        private class Server : IApiWrapper
        {
            private readonly Queue<DeviceSensorResponseWrapper> answers;

            public Server(params DeviceSensorResponseWrapper[] answers) => this.answers = new Queue<DeviceSensorResponseWrapper>(answers);

            public List<(string Url, string Content, DateTime ServerDateTime)> Posts { get; } = new List<(string, string, DateTime)>();

            public Task<DeviceSensorResponseWrapper> DeviceSensorPostAsync(string postUrl, string udid, string content, string hmac, string bundleId, DateTime serverDateTime, string lanvaRenAuthToken = "", bool canAddRequestBodyToSignature = true)
            {
                Posts.Add((postUrl, content, serverDateTime));
                return Task.FromResult(answers.Dequeue());
            }

            public Task<string> HmacPostAsync(string postUrl, string udid, string content, string hmac, string bundleId, string lanvaRenAuthToken = "", bool canAddRequestBodyToSignature = true, bool popNotificationForForbiddenResponse = false) => throw new NotSupportedException();
            public Task<string> HmacPostAsync(string postUrl, string udid, byte[] content, string hmac, string bundleId, string lanvaRenAuthToken = "", bool canAddRequestBodyToSignature = true) => throw new NotSupportedException();
            public Task<string> GetDataAsync(string url) => throw new NotSupportedException();
        }

        private static ServiceProvider Services(IWin32TaskScheduler scheduler = null, IDeviceSensorFacade facade = null, IApiWrapper server = null)
        {
            var services = new ServiceCollection()
                .AddLogging()
                .AddWin32UtilitiesCore()
                .AddDeviceManagement()
                .AddSingleton((IHelper)new HelperStandIn().GetTransparentProxy())
                .AddSingleton<IUnifiedHandler>(new Device())
                .AddSingleton<ISensorUserContextProvider>(new UserContext())
                .AddSingleton<ICustomQueryProvider>(sp => null);
            if (scheduler != null)
            {
                services.AddSingleton(scheduler);
            }

            if (facade != null)
            {
                services.AddSingleton(facade);
            }

            if (server != null)
            {
                services.AddSingleton(server);
            }

            return services.AddDeviceSensorServiceBusinessToCollection().BuildServiceProvider();
        }

        [Fact]
        public async Task Startup_EvaluatesTheSensorsOfTheSessionEvents_AndIgnoresOtherEvents()
        {
            var scheduler = new Scheduler();
            var facade = new Facade();
            using (var services = Services(scheduler, facade))
            {
                services.GetRequiredService<DeviceSensorFacadeStartup>();

                await scheduler.Raise(Win32AgentEvent.SessionChange_Logon);
                await scheduler.Raise(Win32AgentEvent.SessionChange_Lock);
                await scheduler.Raise(Win32AgentEvent.MachineSessionUnlocked);
                await scheduler.Raise(Win32AgentEvent.SessionChange_Logoff);
                await scheduler.Raise(Win32AgentEvent.Initialize_Setup);
            }

            Assert.Equal(
                new[] { CustomQueryEvent.AfterLogin, CustomQueryEvent.Locked, CustomQueryEvent.Unlocked, CustomQueryEvent.BeforeLogoff },
                facade.Evaluated.Select(e => e.Event).ToArray());
            Assert.All(facade.Evaluated, e => Assert.Equal((UserSid, false), (e.UserSid, e.DeviceContextOnly)));
        }

        [Fact]
        public async Task EmptySample_TellsTheServerAllSensorsAreUnassigned_AndClearsTheUsersFlagOnSuccess()
        {
            var server = new Server(new DeviceSensorResponseWrapper { HttpStatusCode = HttpStatusCode.OK });
            using (var services = Services(server: server))
            {
                var registry = services.GetRequiredService<ISensorRegistryManager>();
                registry.SetSensorUnassignedRegistryKeyForUser(UserSid);

                await services.GetRequiredService<ISampleServiceGateway>().SendEmptySensorSampleAsync(UserSid);

                var (url, content, serverDateTime) = server.Posts.Single();
                Assert.Equal("https://uem.test/deviceservices/devices/UDID1/samples/devicesensor", url);
                Assert.True((bool)JObject.Parse(content).SelectToken("$..AreAllSensorsUnassigned"));
                Assert.Equal(DateTime.MinValue, serverDateTime);
                Assert.False(registry.GetSensorUnassignedRegistryKeyForUser(UserSid));
            }
        }

        [Fact]
        public async Task Definition_AnsweredWithAServerError_IsTheEmptyDefinition_NotTheErrorPageRead()
        {
            var query = new SensorDefinitionQuery(new Device(), new AwHttpClient(new HttpClient(new StubHandler(request =>
                new HttpResponseMessage(HttpStatusCode.InternalServerError) { Content = new StringContent("<html><body>Internal Server Error</body></html>") }))), (IHelper)new HelperStandIn().GetTransparentProxy());

            var definition = await query.GetDefinitionForMetaDataAsync(new DeviceSensorMetaData { Links = new List<Link> { new Link { Href = "devicesensors/definition/1" } } });

            Assert.Equal(Guid.Empty, definition.Uuid);
            Assert.Null(definition.ScriptData);
        }

        [Theory]
        [InlineData(HttpStatusCode.Unauthorized, true)]
        [InlineData(HttpStatusCode.OK, false)]
        public async Task EmptySample_RejectedForTheClock_IsSentOnceMoreWithTheServersTime_AndKeepsTheFlagUnlessTheRetrySucceeds(HttpStatusCode retryAnswer, bool flagKept)
        {
            var serverTime = new DateTime(2026, 1, 2, 3, 4, 5, DateTimeKind.Utc);
            var server = new Server(
                new DeviceSensorResponseWrapper { HttpStatusCode = HttpStatusCode.Unauthorized, DateTime = serverTime },
                new DeviceSensorResponseWrapper { HttpStatusCode = retryAnswer, DateTime = serverTime });
            using (var services = Services(server: server))
            {
                var registry = services.GetRequiredService<ISensorRegistryManager>();
                registry.SetSensorUnassignedRegistryKeyForUser(UserSid);

                await services.GetRequiredService<ISampleServiceGateway>().SendEmptySensorSampleAsync(UserSid);

                Assert.Equal(new[] { DateTime.MinValue, serverTime }, server.Posts.Select(p => p.ServerDateTime));
                Assert.Equal(flagKept, registry.GetSensorUnassignedRegistryKeyForUser(UserSid));
                if (flagKept)
                {
                    registry.DeleteSensorUnassignedRegistryKeyForUser(UserSid);
                }
            }
        }
    }
}
