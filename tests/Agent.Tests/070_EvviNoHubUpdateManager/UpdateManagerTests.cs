using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Threading;
using System.Threading.Tasks;
using Core.Business;
using Core.Model;
using EvviNo.Hub.Common;
using EvviNo.Hub.UpdateManager;
using EvviNo.Hub.UpdateManager.Bits;
using EvviNo.Hub.Win32Agent.Business.Events.SfdDetails;
using EvviNo.Hub.Win32Agent.DI;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Win32;
using VELVEREN.Win32.Agent.Entity.TimerThread;
using VELVEREN.Win32.Unified.Helper;
using VELVEREN.Win32.Utilities;
using VELVEREN.Win32.Utilities.CertificateWrapper;
using VELVEREN.Win32.Utilities.GenericHelper;
using VELVEREN.Win32.Utilities.MSI;
using Xunit;

namespace Agent.Tests.UpdateManagement
{
    /// <summary>
    /// The update manager as the agent's service registers it, on Mono's registry (the update
    /// context under HKLM\SOFTWARE\LANVAREN\Updates) and a temporary updates folder; the agent
    /// host, the timer thread and the server-side helpers are stand-ins.
    /// </summary>
    public class UpdateManagerTests : IDisposable
    {
        private const string AgentKey = @"SOFTWARE\LANVAREN";
        private const string UpdatesKey = @"SOFTWARE\LANVAREN\Updates";
        private readonly string root = Path.Combine(Path.GetTempPath(), "updates-" + Guid.NewGuid().ToString("N"));
        private readonly RegistryKey hklm = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
        private readonly Scheduler scheduler = new Scheduler();
        private readonly Timer timer = new Timer();
        private readonly ServiceProvider services;

        public UpdateManagerTests()
        {
            hklm.DeleteSubKeyTree(UpdatesKey, false);
            services = new ServiceCollection()
                .AddLogging()
                .AddSingleton<IWin32TaskScheduler>(scheduler)
                .AddSingleton<ITimerTask>(timer)
                .AddSingleton<IProcessCancellationProvider>(new CancellationWrapper())
                .AddSingleton(StandIn<IHelper>.Of((name, args) => name switch
                {
                    "get_AgentVersion" => "24.1.0.0",
                    "get_AgentUpdatesPath" => Path.Combine(root, "Update"),
                    "get_SfdUpdatesFolder" => Path.Combine(root, "SfdUpdate"),
                    "get_SfdUpdateFilePath" => Path.Combine(root, "SfdUpdate", "sfd.msi"),
                    "GenerateRandomNumber" => 60,
                    _ => throw new NotSupportedException(name),
                }))
                .AddSingleton(StandIn<IAgentSettingBusiness>.Of((name, args) => Task.FromResult<AgentSettingModel>(null)))
                .AddSingleton(StandIn<ISfdUtility>.Of((name, args) => name == nameof(ISfdUtility.IsSfdDeliveryViaHubEnabledAsync) ? Task.FromResult(false) : throw new NotSupportedException(name)))
                .AddSingleton(StandIn<IMsiUtility>.Of((name, args) => "99.0.0.0"))
                .AddSingleton(StandIn<ISfdDetailsHandler>.Of((name, args) => throw new NotSupportedException(name)))
                .AddSingleton(StandIn<IUnifiedHelper>.Of((name, args) => throw new NotSupportedException(name)))
                .AddSingleton(StandIn<ICertificateWrapper>.Of((name, args) => throw new NotSupportedException(name)))
                .AddSingleton(StandIn<IMsiInProgress>.Of((name, args) => false))
                .AddWin32UtilitiesCore()
                // The service's registration of the update manager (ServiceBusinessServiceCollectionExtensions).
                .AddSingleton<IUpdateContextProvider, UpdateContextProvider>()
                .AddTransient<UpdateManagerStartup>()
                .AddSingleton<IUpdateManager, UpdateManager>()
                .AddSingleton<IUpdaterHandlers, UpdaterHandlers>()
                .AddSingleton<IBitsDownloader, BitsDownloader>()
                .BuildServiceProvider();
        }

        public void Dispose()
        {
            services.Dispose();
            hklm.DeleteSubKeyTree(UpdatesKey, false);
            using (var key = hklm.CreateSubKey(AgentKey))
            {
                key.DeleteValue("InstallerName", false);
            }

            hklm.Dispose();
            if (Directory.Exists(root))
            {
                Directory.Delete(root, true);
            }
        }

        private IUpdateContextProvider Contexts => services.GetRequiredService<IUpdateContextProvider>();

        private UpdateManager Manager => (UpdateManager)services.GetRequiredService<IUpdateManager>();

        [Fact]
        public async Task Startup_OnModuleRegistered_InitializesTheUpdateAndSchedulesTheNextCheck_AndIgnoresOtherEvents()
        {
            services.GetRequiredService<UpdateManagerStartup>();

            await scheduler.Raise(Win32AgentEvent.Initialize_Setup);
            Assert.Empty(timer.Scheduled);
            Assert.Equal(UpdateState.None, Contexts.Load().State);

            await scheduler.Raise(Win32AgentEvent.ModuleRegistered);

            var context = Contexts.Load();
            Assert.Equal((UpdateState.Initializing, UpdateStatus.Completed, UpdateStatus.Started), (context.State, context.StateStatus, context.OverallStatus));
            Assert.True(Directory.Exists(Path.Combine(root, "Update")));
            var (eventKey, at) = Assert.Single(timer.Scheduled);
            Assert.Equal(EventKey.UpdateLanvarenAgent, eventKey);
            Assert.InRange(at - DateTimeOffset.Now, TimeSpan.Zero, TimeSpan.FromSeconds(4));
        }

        [Fact]
        public async Task Staging_TakesTheCustomPackageNamedInTheRegistry_AndRecordsItsVersion()
        {
            Contexts.Save(new UpdateContext { State = UpdateState.Initializing, StateStatus = UpdateStatus.Completed, OverallStatus = UpdateStatus.Started });
            Directory.CreateDirectory(Path.Combine(root, "Update"));
            File.WriteAllText(Path.Combine(root, "Update", "custom.msi"), "package");
            using (var key = hklm.CreateSubKey(AgentKey))
            {
                key.SetValue("InstallerName", "custom.msi");
            }

            await Manager.OnUpdateTimerAsync(CancellationToken.None);

            var context = Contexts.Load();
            Assert.Equal((UpdateState.Staging, UpdateStatus.Completed, "99.0.0.0"), (context.State, context.StateStatus, context.UpdateVersion));
            Assert.Equal("package", File.ReadAllText(Path.Combine(root, "Update", "LanvarenAgent.msi")));
            using (var key = hklm.OpenSubKey(AgentKey))
            {
                Assert.Null(key.GetValue("InstallerName"));
            }
        }

        [Fact]
        public void Reschedule_AfterTheLastAllowedAttempt_ClearsTheUpdateAndPostponesTheNextDownloadToTomorrow()
        {
            var context = new UpdateContext { State = UpdateState.Staging, StateStatus = UpdateStatus.Failed, OverallStatus = UpdateStatus.Retrying, UpdateAttempts = 4, UpdateVersion = "25.0.0.0" };

            Manager.HandleReschedule(context, CancellationToken.None);

            var saved = Contexts.Load();
            Assert.Equal((UpdateState.None, 0, true), (saved.State, saved.UpdateAttempts, string.IsNullOrEmpty(saved.UpdateVersion)));
            Assert.InRange(saved.NextDownloadAttempt - DateTimeOffset.Now, TimeSpan.FromHours(23), TimeSpan.FromHours(24));
            var (_, at) = Assert.Single(timer.Scheduled);
            Assert.InRange(at - DateTimeOffset.Now, TimeSpan.FromMinutes(59), TimeSpan.FromMinutes(61));
        }

        [Fact]
        public void Reschedule_OnTheAgentsTimerThread_SubscribesTheNextCheckOnce()
        {
            using (var timerTask = new TimerTask(Microsoft.Extensions.Logging.Abstractions.NullLogger<TimerTask>.Instance, StandIn<ISuspendResumeNotificationWrapper>.Of((name, args) => null)))
            {
                var manager = ActivatorUtilities.CreateInstance<UpdateManager>(services, timerTask);

                manager.HandleReschedule(new UpdateContext(), CancellationToken.None);

                Assert.Equal(Recurrence.Once, timerTask.GetEventInfoBySubscriptionId(1).Recurrence);
            }
        }

        [Fact]
        public async Task RemoteCheck_BeforeTheNextDownloadTime_IsDeferred()
        {
            var handlers = (UpdaterHandlers)services.GetRequiredService<IUpdaterHandlers>();
            handlers.FirstDownloadAfterStartup = false;
            var context = new UpdateContext { NextDownloadAttempt = DateTimeOffset.Now.AddHours(1) };

            var error = await Assert.ThrowsAsync<UpdateContextException>(() => handlers.CheckForRemoteUpdateAsync(context));

            Assert.Equal(UpdateError.DeferUpdate, error.ErrorType);
            Assert.Equal(DateTimeOffset.MinValue, context.LastDownloadAttempt);
        }

        [Fact]
        public async Task Check_WhoseSettingLookupFails_IsCountedAsAFailedAttempt_AndTheNextCheckStillRuns()
        {
            var manager = ActivatorUtilities.CreateInstance<UpdateManager>(services, StandIn<IAgentSettingBusiness>.Of((name, args) => throw new InvalidOperationException("store unavailable")));

            await manager.OnUpdateTimerAsync(CancellationToken.None);
            await manager.OnUpdateTimerAsync(CancellationToken.None);

            Assert.Equal(2, timer.Scheduled.Count);
            var context = Contexts.Load();
            Assert.Equal((UpdateStatus.Retrying, UpdateError.Execution, 1), (context.OverallStatus, context.ErrorType, context.UpdateAttempts));
        }

        [Fact]
        public async Task Completing_WithTheInstalledAgentStillOlderThanTheUpdate_IsRetriedNotCompleted()
        {
            Contexts.Save(new UpdateContext { State = UpdateState.Executing, StateStatus = UpdateStatus.Completed, OverallStatus = UpdateStatus.Started, UpdateVersion = "25.0.0.0", LastReportedHubVersion = "24.1.0.0" });

            await Manager.OnUpdateTimerAsync(CancellationToken.None);

            var context = Contexts.Load();
            Assert.Equal((UpdateState.Completing, UpdateStatus.Retrying, UpdateStatus.Retrying, 2), (context.State, context.StateStatus, context.OverallStatus, context.UpdateAttempts));
        }

        /// <summary>
        /// Answers an interface's calls by member name (properties as get_Name).
        /// </summary>
        private class StandIn<T> : RealProxy
        {
            private readonly Func<string, object[], object> answer;

            private StandIn(Func<string, object[], object> answer) : base(typeof(T)) => this.answer = answer;

            public static T Of(Func<string, object[], object> answer) => (T)new StandIn<T>(answer).GetTransparentProxy();

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                try
                {
                    return new ReturnMessage(answer(call.MethodName, call.Args), null, 0, call.LogicalCallContext, call);
                }
                catch (Exception e)
                {
                    return new ReturnMessage(e, call);
                }
            }
        }

        private class Scheduler : IWin32TaskScheduler
        {
            public event Func<Win32AgentContext, Task> OnWin32AgentEvent;
            public event Func<Task> ResetBusinessThreads;
            public IObservable<Win32AgentContext> AgentContext => throw new NotSupportedException();
            public CancellationToken Cancellation => CancellationToken.None;
            public ManualResetEvent ContinueUpgradeEvent { get; } = new ManualResetEvent(true);
            public ManualResetEvent AgentEnrolledEvent { get; } = new ManualResetEvent(true);
            public Task Raise(Win32AgentEvent agentEvent) => OnWin32AgentEvent(new Win32AgentContext { Event = agentEvent });
        }

        /// <summary>
        /// The timer thread: records the next update check instead of running it.
        /// </summary>
        private class Timer : ITimerTask
        {
            public List<(EventKey EventKey, DateTimeOffset At)> Scheduled { get; } = new List<(EventKey, DateTimeOffset)>();

            public int SubscribeAsyncFromTime(EventKey eventKey, DateTimeOffset dateTime, int recurrenceInterval, Recurrence recurrence, Func<Task> actionMethod)
            {
                Scheduled.Add((eventKey, dateTime));
                return Scheduled.Count;
            }

            public DateTimeOffset CalculateDateTimeForTheNextDayOfTheWeek(DateTimeOffset dateTime, ICollection<int> daysOfTheWeek, bool considerToday = true) => throw new NotSupportedException();
            public int GetThreadCountByEventKey(EventKey eventKey) => throw new NotSupportedException();
            public EventEntity GetEventInfoBySubscriptionId(int subscriptionId) => throw new NotSupportedException();
            public int Subscribe(EventKey eventKey, int recurrenceInterval, Recurrence recurrence, Action actionMethod) => throw new NotSupportedException();
            public int Subscribe(EventKey eventKey, int recurrenceInterval, Recurrence recurrence, Func<Task> actionMethod) => throw new NotSupportedException();
            public int SubscribeAsyncFromRandomInterval(EventKey eventKey, int recurrenceInterval, Recurrence recurrence, Func<Task> actionMethod, int randomInterval = 3600) => throw new NotSupportedException();
            public int SubscribeAsyncFromTime(EventKey eventKey, DateTimeOffset dateTime, int recurrenceInterval, ICollection<int> listOfDays, Recurrence recurrence, Func<Task> actionMethod) => throw new NotSupportedException();
            public int SubscribeAsyncFromTime(EventKey eventKey, DateTimeOffset dateTime, ICollection<int> listOfDays, Recurrence recurrence, Func<Task> actionMethod) => throw new NotSupportedException();
            public int SubscribeFromTime(EventKey eventKey, DateTimeOffset dateTime, int recurrenceInterval, ICollection<int> listOfDays, Recurrence recurrence, Action actionMethod) => throw new NotSupportedException();
            public int SubscribeFromTime(string eventKey, DateTimeOffset dateTime, int recurrenceInterval, ICollection<int> listOfDays, Recurrence recurrence, Action actionMethod) => throw new NotSupportedException();
            public int SubscribeFromTime(EventKey eventKey, DateTimeOffset dateTime, ICollection<int> listOfDays, Recurrence recurrence, Action actionMethod) => throw new NotSupportedException();
            public int SubscribeFromTime(EventKey eventKey, DateTimeOffset dateTime, int recurrenceInterval, Recurrence recurrence, Action actionMethod) => throw new NotSupportedException();
            public bool Unsubscribe(int id) => throw new NotSupportedException();
            public bool UnsubscribeAllEvents() => throw new NotSupportedException();
            public bool UnsubscribeAllEvents(EventKey eventKey) => throw new NotSupportedException();
            public void UpdateEventTimeInterval(EventKey eventKey, int recurrenceInterval) => throw new NotSupportedException();
        }
    }
}
