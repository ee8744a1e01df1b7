using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Core.Business;
using Core.Model;
using EvviNo.Hub.Common.Enums;
using EvviNo.Hub.Device.Management.Models;
using EvviNo.Hub.Device.Management.Providers;
using EvviNo.Hub.Sdk.ClientPlatform.Client;
using EvviNo.Hub.HubApi.Enrollment;
using EvviNo.Hub.Win32Agent.ClientCommunication;
using EvviNo.Hub.Win32Agent.Common.Error;
using EvviNo.Hub.Win32Agent.Common.Rest;
using EvviNo.Hub.Win32Agent.Common.Serializer;
using EvviNo.Hub.Win32Agent.DI;
using EvviNo.Hub.Win32Agent.Enrollment.Business;
using EvviNo.Hub.Win32Agent.Enrollment.Business.DataFeeder.Implementation;
using EvviNo.Hub.Win32Agent.Enrollment.Business.Entity.ServerData;
using EvviNo.Hub.Win32Agent.Enrollment.Business.Execution.Abstract;
using EvviNo.Hub.Win32Agent.Enrollment.Business.Execution.Implementation;
using EvviNo.Hub.Win32Agent.Enrollment.Business.StepUpEnrollment;
using EvviNo.WUA.DorriVel.SilentEnrollment;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using Newtonsoft.Json.Linq;
using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.Unified.Handlers;
using VELVEREN.Win32.Unified.Helper;
using VELVEREN.Win32.Unified.Hmac;
using VELVEREN.Win32.Unified.Rest;
using VELVEREN.Win32.Utilities;
using VELVEREN.Win32.Utilities.Cellular;
using VELVEREN.Win32.Utilities.FeatureHelper;
using VELVEREN.Win32.Utilities.GenericHelper;
using VELVEREN.Win32.Utilities.Platforms.Windows.GenericHelper;
using VELVEREN.Win32.Utilities.RegistrationStatus;
using VELVEREN.Win32.Utilities.SID;
using VELVEREN.Win32.Utilities.UDID;
using VELVEREN.Win32.Utilities.Hmac;
using VELVEREN.Win32.Utilities.MDMRegistration;
using VELVEREN.Win32.Utilities.UserInterface;
using VELVEREN.Win32.Utilities.DeviceCapability;
using VELVEREN.Win32.Utilities.EnrollmentStatusManager;
using Xunit;
using EnrollmentResponse = EvviNo.Hub.HubApi.Enrollment.EnrollmentResponse;
using SilentEnrollmentRequest = EvviNo.Hub.HubApi.SilentEnrollmentRequest;
using Step = EvviNo.Hub.Win32Agent.Enrollment.Business.Entity.EnrollmentStep;

namespace Agent.Tests.Enrollment
{
    /// <summary>
    /// The enrollment steps as the agent's DI registration joins them, talking to a local HttpListener in
    /// the management server's place.
    /// </summary>
    public class EnrollmentStepTests : IDisposable
    {
        private const string Udid = "0123456789ABCDEF";

        private readonly HttpListener listener = new HttpListener();
        private readonly string serverUrl;
        private readonly List<(string Path, JObject Body)> requests = new List<(string, JObject)>();
        private readonly Settings settings = new Settings();
        private readonly Ui ui = new Ui();
        private readonly ServiceProvider provider;

        public EnrollmentStepTests()
        {
            var socket = new TcpListener(IPAddress.Loopback, 0);
            socket.Start();
            var port = ((IPEndPoint)socket.LocalEndpoint).Port;
            socket.Stop();
            serverUrl = $"http://localhost:{port}";
            listener.Prefixes.Add(serverUrl + "/");
            listener.Start();

            provider = new ServiceCollection()
                .AddLogging()
                .AddEnrollmentBusinessToCollection()
                .AddSingleton<IRestClient>(new RestClient())
                .AddSingleton<ISerializer, JsonSerializer>()
                .AddSingleton<IEnrollmentStatusManager, StatusManager>()
                .AddSingleton<IAgentSettingBusiness>(settings)
                .AddSingleton<IHandlePostEnrollmentUi>(ui)
                .AddSingleton<IDeviceCapabilityHelper, Capabilities>()
                .AddSingleton(Fake<IDmEnrollmentHandler>.Create(
                    ("GetEnrollmentCertificateSubject", "CN=enrollment"), ("DecodeUdidKey", "key"), ("GetHostName", "uem.example"),
                    ("GetUdidFromRegistry", "DMUDID"), ("GetEnrollmentToken", "dm-token")))
                .AddSingleton(Fake<IUnifiedHandler>.Create())
                .AddSingleton(Fake<IDeviceManagementProvider>.Create(("GetBios", Fake<IBios>.Create(("get_SerialNumber", "SERIAL1")))))
                .AddSingleton(Fake<IHandleRegistrationStatus>.Create())
                .AddSingleton(Fake<IUnifiedHelper>.Create())
                .AddSingleton(Fake<IManageMbn>.Create())
                .AddSingleton(Fake<IHelper>.Create())
                .AddSingleton(Fake<IAWDeviceID>.Create())
                .AddSingleton(Fake<IDeviceSidExtractor>.Create())
                .AddSingleton(Fake<IUemSecureRestClient>.Create())
                .AddSingleton(Fake<IInitializeUserInterface>.Create())
                .AddSingleton(Fake<IFetchEnrollmentStatus>.Create())
                .AddSingleton(Fake<IFetchAndSaveHmac>.Create())
                .AddSingleton(Fake<IHmacAutoRecoveryHandler>.Create())
                .BuildServiceProvider();
        }

        public void Dispose()
        {
            listener.Close();
            provider.Dispose();
        }

        private IHandleEnrollmentStep FirstServerStep(bool silent, WindowsDeviceEnrollmentType type = WindowsDeviceEnrollmentType.SilentEnrollment)
        {
            var step = provider.GetRequiredService<IEnrollmentStepFactory>().GetEnrollmentStepHandler(Step.EnrollmentCheckStep);
            step.EnrollmentContext = new EnrollmentContext(type, new DeviceData(Udid, "SERIAL1", string.Empty, string.Empty));
            step.EnrollmentInputHandler = silent
                ? (EvviNo.Hub.Win32Agent.Enrollment.Business.DataFeeder.Abstract.IHandleEnrollmentInput)provider.GetRequiredService<SilentEnrollmentInputHandler>()
                : provider.GetRequiredService<UIEnrollmentInputHandler>();
            step.ServerStepData = new ServerStepData { ServerUrl = serverUrl };
            return step;
        }

        /// <summary>Answers the next request with the status and body; records its path and JSON body.</summary>
        private Task ServeAsync(HttpStatusCode status, string body) => Task.Run(async () =>
        {
            var context = await listener.GetContextAsync().ConfigureAwait(false);
            using (var reader = new StreamReader(context.Request.InputStream))
            {
                var text = await reader.ReadToEndAsync().ConfigureAwait(false);
                requests.Add((context.Request.Url.AbsolutePath, string.IsNullOrEmpty(text) ? null : JObject.Parse(text)));
            }

            context.Response.StatusCode = (int)status;
            var bytes = Encoding.UTF8.GetBytes(body);
            context.Response.ContentType = "application/json";
            await context.Response.OutputStream.WriteAsync(bytes, 0, bytes.Length).ConfigureAwait(false);
            context.Response.Close();
        });

        private static string NextStep(Step step, int code = 0) =>
            $"{{\"Header\":{{\"SessionId\":\"session-1\"}},\"Status\":{{\"Code\":{code},\"Notification\":\"refused\"}},\"NextStep\":{{\"Type\":{(int)step}}}}}";

        [Fact]
        public async Task SilentEnrollmentFollowsTheStepsTheServerNames()
        {
            settings.Values["silentenrollment.lgname"] = "GROUP1";
            var groupStep = FirstServerStep(silent: true);

            var served = ServeAsync(HttpStatusCode.OK, NextStep(Step.DisplayWelcomeMessage));
            var groupResult = await groupStep.Execute();
            await served;

            Assert.True(groupResult.IsSuccess);
            Assert.IsType<WelcomeMessageStep>(groupStep.NextStepHandler);
            served = ServeAsync(HttpStatusCode.OK, NextStep(Step.ValidateUserName));
            var welcomeResult = await groupStep.NextStepHandler.Execute();
            await served;

            Assert.True(welcomeResult.IsSuccess);
            Assert.IsType<ValidateUserNameStep>(groupStep.NextStepHandler.NextStepHandler);
            Assert.Equal(new[] { "/deviceservices/enrollment/lanvarenenroll.aws/validategroupidentifier", "/deviceservices/enrollment/lanvarenenroll.aws/displaywelcomemessage" }, requests.Select(r => r.Path));
            Assert.Equal("GROUP1", (string)requests[0].Body["GroupId"]);
            Assert.Equal((int)WindowsDeviceEnrollmentType.SilentEnrollment, (int)requests[0].Body["WindowsDeviceEnrollmentType"]);
            Assert.Equal("session-1", groupStep.NextStepHandler.NextStepHandler.ServerStepData.SessionId);
        }

        [Fact]
        public async Task SilentPreparationReadsTheServerTheEnrollmentRequestStored()
        {
            var preparation = provider.GetRequiredService<IEnrollmentStepFactory>().GetEnrollmentStepHandler(Step.PreparationStep);
            preparation.EnrollmentInputHandler = provider.GetRequiredService<SilentEnrollmentInputHandler>();
            var enrollment = Fake<IHandleEnrollment>.Create(("HandleFreshEnrollmentAsync", (Func<object>)(() => preparation.Execute().ContinueWith(run => run.Result.IsSuccess))));
            var handler = new SilentEnrollmentRequestHandler(enrollment, new ArgumentHelper(settings, NullLogger<ArgumentHelper>.Instance), settings,
                Fake<IWin32TaskScheduler>.Create(("get_AgentEnrolledEvent", new ManualResetEvent(false))), NullLogger<SilentEnrollmentRequestHandler>.Instance, Fake<IFeatureHelper>.Create());

            var (_, response) = await handler.HandlerAsync("m1", new SilentEnrollmentRequest { Server = "uem.example", LgName = "GROUP1", Username = "user", Password = "secret" }, new CorrelationId("c1"));

            Assert.True(response.IsOperationSuccessful);
            Assert.Equal("https://uem.example", preparation.NextStepHandler.ServerStepData.ServerUrl);
            Assert.Equal("GROUP1", preparation.NextStepHandler.ServerStepData.GroupId);
        }

        [Fact]
        public async Task ServerErrorFailsTheStepWithItsLocation()
        {
            settings.Values["silentenrollment.lgname"] = "GROUP1";
            var step = FirstServerStep(silent: true);

            var served = ServeAsync(HttpStatusCode.InternalServerError, "{}");
            var result = await step.Execute();
            await served;

            Assert.True(result.IsFailure);
            Assert.Equal(nameof(Step.ValidateGroupIdentifier), ((HubErrorResponse)result.Error).Location);
            Assert.Null(step.NextStepHandler);
        }

        [Fact]
        public async Task MissingSilentGroupFailsBeforeAnyRequest()
        {
            var result = await FirstServerStep(silent: true).Execute();

            Assert.True(result.IsFailure);
            Assert.Empty(requests);
        }

        [Fact]
        public async Task RefusedStepEndsAStagedEnrollmentButNotAnother()
        {
            settings.Values["silentenrollment.lgname"] = "GROUP1";
            var staged = FirstServerStep(silent: true, WindowsDeviceEnrollmentType.LocalPersistentProvisioning);
            var served = ServeAsync(HttpStatusCode.OK, NextStep(Step.ValidateUserName, code: 1));
            var stagedResult = await staged.Execute();
            await served;

            var silent = FirstServerStep(silent: true);
            served = ServeAsync(HttpStatusCode.OK, NextStep(Step.ValidateUserName, code: 1));
            var silentResult = await silent.Execute();
            await served;

            Assert.True(stagedResult.IsFailure);
            Assert.Equal(ErrorCode.ErrorResponseInStagedFlow.GetVal(), ((HubErrorResponse)stagedResult.Error).ErrorCode);
            Assert.True(silentResult.IsSuccess);
            Assert.IsType<ValidateUserNameStep>(silent.NextStepHandler);
        }

        [Fact]
        public async Task ImageSetupChosenOnTheServerPageEndsTheRun()
        {
            ui.Answer = new EnrollmentResponse { Step = EvviNo.Hub.HubApi.Enrollment.EnrollmentStep.ServerDetailsPage };
            ui.Answer.DataField.Add(new EnrollmentDataField { Field = EnrollmentField.ImageSetup, FieldValue = "true" });
            var step = FirstServerStep(silent: false);

            var result = await step.Execute();

            Assert.True(result.IsSuccess);
            Assert.True(step.IsLastStep);
            Assert.Equal("true", settings.Values["isWindows8ImageScenario"]);
            Assert.Empty(requests);
        }

        [Fact]
        public async Task WelcomePageShowsTheServersWelcome()
        {
            var step = provider.GetRequiredService<IEnrollmentStepFactory>().GetEnrollmentStepInputHandler(Step.DisplayWelcomeMessage);
            var serverStep = new ServerStepData { ServerResponse = new EvviNo.Hub.Win32Agent.Enrollment.Business.ResponseModels.EnrollmentResponse() };
            serverStep.ServerResponse.NextStep.WelcomeMessage = "Welcome to the fleet";
            serverStep.ServerResponse.NextStep.WelcomeMessageHeader = "Fleet";

            await step.GetStepInputFromUserInterfaceAsync(serverStep);

            var sent = Assert.Single(ui.Sent);
            Assert.Equal(EvviNo.Hub.HubApi.Enrollment.EnrollmentStep.WelcomePage, sent.Step);
            Assert.Equal("Welcome to the fleet", sent.DataField.Single(f => f.Field == EnrollmentField.WelcomeText).FieldValue);
            Assert.Equal("Fleet", sent.DataField.Single(f => f.Field == EnrollmentField.WelcomeGroupName).FieldValue);
        }

        [Fact]
        public async Task SideLoadTakesTheServerAndDeviceFromTheEnrollmentCertificate()
        {
            var step = provider.GetRequiredService<IEnrollmentStepFactory>().GetEnrollmentStepHandler(Step.EnrollmentSideLoadStep);
            step.EnrollmentContext = new EnrollmentContext(WindowsDeviceEnrollmentType.SilentEnrollment, new DeviceData(Udid, "SERIAL1", string.Empty, string.Empty)) { SideLoadFlow = true };
            step.EnrollmentInputHandler = provider.GetRequiredService<SilentEnrollmentInputHandler>();

            var result = await step.Execute();

            Assert.True(result.IsSuccess);
            Assert.IsType<DmReadCertificateStep>(step);
            Assert.IsType<AgentSideLoadStep>(step.NextStepHandler);
            Assert.Equal("https://uem.example", step.NextStepHandler.ServerStepData.ServerUrl);
            Assert.Equal("DMUDID", step.EnrollmentContext.DeviceData.Identifier);
            Assert.Equal("DMUDID", settings.Values["Udid"]);
            Assert.Equal("dm-token", settings.Values["DmEnrollmentToken"]);
        }

        [Theory]
        [InlineData(StepUpEnrollmentFailureReason.NoActiveUserSession, "no active user session")]
        [InlineData(StepUpEnrollmentFailureReason.ThirdPartyMdmEnrolled, "third-party MDM")]
        [InlineData(StepUpEnrollmentFailureReason.OtaTokenFetchFailed, "failed unexpectedly")]
        public void StepUpFailureReasonsGiveTheAdminsMessage(StepUpEnrollmentFailureReason reason, string part)
        {
            Assert.Contains(part, StepUpEnrollmentMessages.GetAdminMessage(reason));
        }

        private class Settings : IAgentSettingBusiness
        {
            public Dictionary<string, string> Values { get; } = new Dictionary<string, string>();

            public Task<bool> DeleteAgentSettingAsync(string key) => Task.FromResult(Values.Remove(key));

            public Task<bool> DeleteAgentSettingsAsync(IList<string> settingkeys) => Task.FromResult(settingkeys.All(Values.Remove));

            public Task<AgentSettingModel[]> GetAllSettingsAsync() => Task.FromResult(Values.Select(v => new AgentSettingModel { Key = v.Key, Value = v.Value }).ToArray());

            public Task<AgentSettingModel> GetSettingsAsync(string key) => Task.FromResult(Values.TryGetValue(key, out var value) ? new AgentSettingModel { Key = key, Value = value } : null);

            public Task<Dictionary<string, string>> GetSettingsAsync(string[] keys) => Task.FromResult(keys.Where(Values.ContainsKey).ToDictionary(k => k, k => Values[k]));

            public Task<bool> SaveAgentSettingAsync(AgentSettingModel agentSetting)
            {
                Values[agentSetting.Key] = agentSetting.Value;
                return Task.FromResult(true);
            }

            public Task<bool> SaveAgentSettingAsync(IList<AgentSettingModel> agentSettings) => Task.FromResult(agentSettings.All(s => SaveAgentSettingAsync(s).Result));
        }

        /// <summary>The Hub app's side of the pipe: records what the agent shows and answers with <see cref="Answer"/>.</summary>
        private class Ui : IHandlePostEnrollmentUi
        {
            public EnrollmentResponse Answer { get; set; } = new EnrollmentResponse();

            public List<EnrollmentRequest> Sent { get; } = new List<EnrollmentRequest>();

            public Task<EnrollmentResponse> SendMessageAsync(string message, EnrollmentRequest request)
            {
                Sent.Add(request);
                return Task.FromResult(Answer);
            }

            public Task<EnrollmentResponse> GetCheckoutUserResponseAsync(EnrollmentRequest enrollmentRequest) => SendMessageAsync(string.Empty, enrollmentRequest);

            public Task PublishEventAsync(string message) => Task.CompletedTask;

            public Task PublishEventAsync<T>(string message, T request) => Task.CompletedTask;

            public Task<TResponse> SendMessageAsync<TRequest, TResponse>(string message, TRequest request) => Task.FromResult(default(TResponse));
        }

        private class StatusManager : IEnrollmentStatusManager
        {
            public Task<AgentBehaviourType> GetAgentBehaviourAsync() => Task.FromResult(default(AgentBehaviourType));

            public Task UpdateAgentBehaviourAsync(AgentBehaviourType agentBehaviour) => Task.CompletedTask;

            public Task RetryUpdateAgentBehaviourIfDmConnectedAsync() => Task.CompletedTask;

            public Task<string> GetAgentDeviceUdidAsync() => Task.FromResult(Udid);

            public Task UpdateAgentDeviceUdidAsync() => Task.CompletedTask;

            public Task<AgentHostType> GetAgentHostTypeAsync() => Task.FromResult(default(AgentHostType));

            public void UpdateEnrollmentStatus(int? step, string error, EnrollmentState status)
            {
            }
        }

        /// <summary>
        /// A stand-in for an agent service interface: a method named in the answers returns its answer;
        /// any other returns an empty result.
        /// </summary>
        private sealed class Fake<T> : RealProxy
        {
            private readonly Dictionary<string, object> answers;

            private Fake(Dictionary<string, object> answers)
                : base(typeof(T))
            {
                this.answers = answers;
            }

            public static T Create(params (string Method, object Answer)[] answers) =>
                (T)new Fake<T>(answers.ToDictionary(a => a.Method, a => a.Answer)).GetTransparentProxy();

            public override IMessage Invoke(IMessage message)
            {
                var call = (IMethodCallMessage)message;
                var returnType = ((MethodInfo)call.MethodBase).ReturnType;
                var result = answers.TryGetValue(call.MethodName, out var answer) ? (answer is Func<object> func ? func() : answer)
                    : returnType == typeof(Task) ? Task.CompletedTask
                    : returnType.IsGenericType && returnType.GetGenericTypeDefinition() == typeof(Task<>)
                        ? typeof(Task).GetMethod(nameof(Task.FromResult)).MakeGenericMethod(returnType.GetGenericArguments()[0]).Invoke(null, new object[] { null })
                    : returnType.IsValueType && returnType != typeof(void) ? Activator.CreateInstance(returnType) : null;
                return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
            }
        }

        private class Capabilities : IDeviceCapabilityHelper
        {
            public Task<byte[]> GetCapabilitiesAsync() => Task.FromResult(new byte[] { 1, 2 });

            public Task<byte[]> GetDeviceCapabilityBytesAsync() => GetCapabilitiesAsync();
        }
    }
}
