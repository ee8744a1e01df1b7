using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Threading;
using Core.Business;
using Core.Model;
using System.Threading.Tasks;
using EvviNo.Hub.HubApi.Enrollment;
using EvviNo.Hub.Win32Agent.ClientCommunication;
using EvviNo.Hub.Win32Agent.Common.Error;
using EvviNo.Hub.Win32Agent.Common.FuncResult;
using EvviNo.Hub.Win32Agent.DI;
using EvviNo.Hub.Win32Agent.Enrollment.Business;
using EvviNo.Hub.Win32Agent.Enrollment.Business.DataFeeder.Abstract;
using EvviNo.Hub.Win32Agent.Enrollment.Business.DataFeeder.Implementation;
using EvviNo.Hub.Win32Agent.Enrollment.Business.Entity.ServerData;
using Execution = EvviNo.Hub.Win32Agent.Enrollment.Business.Execution.Abstract;
using Microsoft.Extensions.DependencyInjection;
using VELVEREN.Win32.Unified.Diagnostic;
using VELVEREN.Win32.Unified.Helper;
using VELVEREN.Win32.Utilities;
using VELVEREN.Win32.Utilities.DeviceEventPublisherContract;
using VELVEREN.Win32.Utilities.EnrollmentStatusManager;
using VELVEREN.Win32.Utilities.FeatureHelper;
using VELVEREN.Win32.Utilities.GenericHelper;
using VELVEREN.Win32.Utilities.MDMRegistration;
using VELVEREN.Win32.Utilities.UserInfo;
using VELVEREN.Win32.Utilities.UserInterface;
using Xunit;
using Step = EvviNo.Hub.Win32Agent.Enrollment.Business.Entity.EnrollmentStep;

namespace Agent.Tests.Enrollment
{
    /// <summary>
    /// The enrollment run (<see cref="EnrollmentService"/> from the DI registration): steps follow one
    /// another, and a failed step ends a silent run, uninstalls the agent on the server-mode codes, or is
    /// shown in the Hub and starts the run again.
    /// </summary>
    public class EnrollmentServiceTests
    {
        private readonly Steps steps = new Steps();
        private readonly Ui ui = new Ui();
        private readonly Helper helper = new Helper();

        private EnrollmentService CreateService() => new ServiceCollection()
            .AddLogging()
            .AddSingleton<Execution.IEnrollmentStepFactory>(steps)
            .AddSingleton<IHandlePostEnrollmentUi>(ui)
            .AddSingleton<IHelper>(helper.Proxy)
            .AddEnrollmentBusinessToCollection()
            .BuildServiceProvider()
            .GetRequiredService<EnrollmentService>();

        private readonly ManualResetEvent enrolledEvent = new ManualResetEvent(false);
        private readonly List<string> launchedUi = new List<string>();

        private IHandleEnrollment CreateHandler(string silentSetting = null, bool dmEnrolled = false, bool headless = false) => new ServiceCollection()
            .AddLogging()
            .AddSingleton<Execution.IEnrollmentStepFactory>(steps)
            .AddSingleton<IHandlePostEnrollmentUi>(ui)
            .AddSingleton<IHelper>(helper.Proxy)
            .AddSingleton(Fake<IWin32TaskScheduler>.Create(("get_AgentEnrolledEvent", enrolledEvent)))
            .AddSingleton(Fake<IIpcMessageProvider>.Create())
            .AddSingleton(Fake<IUnifiedHelper>.Create())
            .AddSingleton(Fake<IAgentSettingBusiness>.Create(("GetSettingsAsync", Task.FromResult(silentSetting == null ? null : new AgentSettingModel { Value = silentSetting }))))
            .AddSingleton(Fake<IDmEnrollmentHandler>.Create(("CheckDmEnrollment", dmEnrolled)))
            .AddSingleton(Fake<IInitializeUserInterface>.Create(("LaunchHubUiAsync", (Func<object>)(() => { launchedUi.Add("hub"); return Task.CompletedTask; }))))
            .AddSingleton(Fake<IFeatureHelper>.Create(("GetFeatureKeyValue", headless)))
            .AddSingleton(Fake<INativeDmEnrollmentService>.Create())
            .AddSingleton(Fake<IFetchUserInfo>.Create())
            .AddSingleton(Fake<IDiagnoseDevice>.Create())
            .AddSingleton(Fake<IStepUpEnrollmentDeviceEventClient>.Create())
            .AddSingleton(Fake<IEnrollmentStatusManager>.Create())
            .AddEnrollmentBusinessToCollection()
            .BuildServiceProvider()
            .GetRequiredService<IHandleEnrollment>();

        [Fact]
        public async Task FreshEnrollmentOpensTheHubAndTellsTheAgentItIsEnrolled()
        {
            steps.Preparations.Enqueue(new ScriptedStep(Result.Ok(), null, last: true));

            var enrolled = await CreateHandler().HandleFreshEnrollmentAsync(doPostProcessing: true);

            Assert.True(enrolled);
            Assert.Equal(new[] { "hub" }, launchedUi);
            Assert.True(enrolledEvent.WaitOne(0));
        }

        [Theory]
        [InlineData(null, false, false, EnrollmentType.UserInterface)]
        [InlineData("true", false, false, EnrollmentType.Silent)]
        [InlineData(null, true, false, EnrollmentType.Silent)]
        [InlineData(null, false, true, EnrollmentType.Silent)]
        public async Task EnrollmentIsSilentWhenSetSoDmEnrolledOrHeadless(string silentSetting, bool dmEnrolled, bool headless, EnrollmentType expected)
        {
            Assert.Equal(expected, await CreateHandler(silentSetting, dmEnrolled, headless).GetEnrollmentTypeAsync());
        }

        private static Result Failure(int code) => Result.Fail(HubErrorResponse.Create(code, "failed " + code, "step"));

        [Fact]
        public async Task StepsRunUntilTheLastOne()
        {
            var last = new ScriptedStep(Result.Ok(), null, last: true);
            var first = new ScriptedStep(Result.Ok(), new ScriptedStep(Result.Ok(), last));
            steps.Preparations.Enqueue(first);

            var result = await CreateService().EnrollDeviceAsync(new SilentEnrollmentInputHandler(steps));

            Assert.True(result.IsSuccess);
            Assert.True(first.Executed && last.Executed);
        }

        [Fact]
        public async Task FailedStepEndsASilentRun()
        {
            steps.Preparations.Enqueue(new ScriptedStep(Failure(7), null));

            var result = await CreateService().EnrollDeviceAsync(new SilentEnrollmentInputHandler(steps));

            Assert.True(result.IsFailure);
            Assert.Empty(ui.Sent);
            Assert.Empty(helper.Uninstalled);
        }

        [Fact]
        public async Task ServerModeRefusalUninstallsTheAgent()
        {
            steps.Preparations.Enqueue(new ScriptedStep(Failure(ErrorCode.Server_Enrollment_Not_Licensed.GetVal()), null));

            var result = await CreateService().EnrollDeviceAsync(new UIEnrollmentInputHandler(steps));

            Assert.True(result.IsFailure);
            Assert.Equal(new[] { "EvviNo Intelligent Hub Installer" }, helper.Uninstalled);
            Assert.Empty(ui.Sent);
        }

        [Fact]
        public async Task FailureIsShownInTheHubAndTheRunStartsAgain()
        {
            steps.Preparations.Enqueue(new ScriptedStep(Failure(7), null));
            steps.Preparations.Enqueue(new ScriptedStep(Result.Ok(), null, last: true));

            var result = await CreateService().EnrollDeviceAsync(new UIEnrollmentInputHandler(steps));

            Assert.True(result.IsSuccess);
            var shown = Assert.Single(ui.Sent);
            Assert.Equal(EnrollmentStep.Failed, shown.Step);
            Assert.Equal(7, shown.CachedData.ErrorCode);
            Assert.Equal("failed 7", shown.CachedData.ErrorMessage);
        }

        /// <summary>A step with a fixed outcome; the last step of a run marks itself last when it runs, as the enrollment's last step does.</summary>
        private class ScriptedStep : Execution.IHandleEnrollmentStep
        {
            private readonly Result result;
            private readonly bool last;

            public ScriptedStep(Result result, Execution.IHandleEnrollmentStep next, bool last = false)
            {
                this.result = result;
                this.last = last;
                NextStepHandler = next;
            }

            public bool Executed { get; private set; }

            public EnrollmentContext EnrollmentContext { get; set; }

            public IHandleEnrollmentInput EnrollmentInputHandler { get; set; }

            public bool IsLastStep { get; set; }

            public Execution.IHandleEnrollmentStep NextStepHandler { get; set; }

            public ServerStepData ServerStepData { get; set; }

            public Task<Result> Execute()
            {
                Executed = true;
                if (last)
                {
                    IsLastStep = true;
                    NextStepHandler = this;
                }
                else if (NextStepHandler != null)
                {
                    NextStepHandler.EnrollmentInputHandler = EnrollmentInputHandler;
                }

                return Task.FromResult(result);
            }

            public void PublishStepStatus(Result result)
            {
            }
        }

        private class Steps : Execution.IEnrollmentStepFactory
        {
            public Queue<Execution.IHandleEnrollmentStep> Preparations { get; } = new Queue<Execution.IHandleEnrollmentStep>();

            public Execution.IHandleEnrollmentStep GetEnrollmentStepHandler(Step enrollmentStep) => Preparations.Dequeue();

            public IHandleStepInput GetEnrollmentStepInputHandler(Step enrollmentStep) => null;
        }

        private class Ui : IHandlePostEnrollmentUi
        {
            public List<EnrollmentRequest> Sent { get; } = new List<EnrollmentRequest>();

            public Task<EnrollmentResponse> SendMessageAsync(string message, EnrollmentRequest request)
            {
                Sent.Add(request);
                return Task.FromResult(new EnrollmentResponse());
            }

            public Task<EnrollmentResponse> GetCheckoutUserResponseAsync(EnrollmentRequest enrollmentRequest) => SendMessageAsync(string.Empty, enrollmentRequest);

            public Task PublishEventAsync(string message) => Task.CompletedTask;

            public Task PublishEventAsync<T>(string message, T request) => Task.CompletedTask;

            public Task<TResponse> SendMessageAsync<TRequest, TResponse>(string message, TRequest request) => Task.FromResult(default(TResponse));
        }

        /// <summary>
        /// A stand-in for an agent service interface: a method named in the answers returns its answer (a
        /// function is called); any other returns an empty result.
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

        /// <summary>The agent's helper: records the programs it is asked to uninstall.</summary>
        private class Helper : System.Runtime.Remoting.Proxies.RealProxy
        {
            public Helper()
                : base(typeof(IHelper))
            {
            }

            public List<string> Uninstalled { get; } = new List<string>();

            public IHelper Proxy => (IHelper)GetTransparentProxy();

            public override System.Runtime.Remoting.Messaging.IMessage Invoke(System.Runtime.Remoting.Messaging.IMessage message)
            {
                var call = (System.Runtime.Remoting.Messaging.IMethodCallMessage)message;
                if (call.MethodName == nameof(IHelper.UninstallProgram))
                {
                    Uninstalled.Add((string)call.Args[0]);
                }

                return new System.Runtime.Remoting.Messaging.ReturnMessage(null, null, 0, call.LogicalCallContext, call);
            }
        }
    }
}
