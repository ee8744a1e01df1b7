using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Threading;
using System.Threading.Tasks;
using Core.Business;
using Core.Model;
using EvviNo.Hub.Win32Agent.DI;
using EvviNo.WUA.DorriVel.SampleScheduler;
using EvviNo.WUA.DorriVel.SampleScheduler.Interfaces;
using Microsoft.Extensions.DependencyInjection;
using VELVEREN.Win32.AgentHandler.Interrogator.Sender;
using VELVEREN.Win32.Agent.Entity.TimerThread;
using VELVEREN.Win32.Utilities;
using VELVEREN.Win32.Utilities.OverrideConfig;
using Xunit;
using SampleType = VELVEREN.Win32.Agent.Entity.SampleType;

namespace Agent.Tests.DorriVel
{
    /// <summary>
    /// The sample scheduler as the service registers it (AddServiceBusinessToCollection) and starts it
    /// (SampleSchedulerBusinessStartup); the senders, the timer thread and the stored schedules are stand-ins.
    /// </summary>
    public class SampleSchedulerTests
    {
        private readonly Scheduler scheduler = new Scheduler();
        private readonly Timer timer = new Timer();
        private readonly List<(SampleType Type, string Sender)> sent = new List<(SampleType, string)>();
        private readonly List<SampleSchedulerModel> saved = new List<SampleSchedulerModel>();
        private readonly ServiceProvider services;
        private string lastSentTime;
        private bool sendSucceeds = true;

        public SampleSchedulerTests()
        {
            services = new ServiceCollection()
                .AddLogging()
                .AddSingleton<IWin32TaskScheduler>(scheduler)
                .AddSingleton<ITimerTask>(timer)
                .AddSingleton(StandIn<ISampleSender>.Of((name, args) =>
                {
                    sent.Add(((SampleType)args[0], "V1"));
                    return args.Length == 2 ? (object)(sendSucceeds, "hash:" + args[0]) : sendSucceeds;
                }))
                .AddSingleton(StandIn<ISampleSenderV2>.Of((name, args) =>
                {
                    sent.Add(((SampleType)args[0], "V2"));
                    return sendSucceeds;
                }))
                .AddSingleton(StandIn<IScheduleSampleBusiness>.Of((name, args) =>
                {
                    if (name == nameof(IScheduleSampleBusiness.SaveSampleScheduleAsync))
                    {
                        saved.Add((SampleSchedulerModel)args[0]);
                        return true;
                    }

                    return lastSentTime == null ? null : new SampleSchedulerModel { SampleType = (string)args[0], LastSentTime = lastSentTime };
                }))
                .AddSingleton(StandIn<IAgentSettingBusiness>.Of((name, args) => null))
                .AddSingleton(StandIn<IOverrideConfig>.Of((name, args) => null))
                .AddServiceBusinessToCollection()
                .BuildServiceProvider();
        }

        private ISampleSchedulerBusiness Business => services.GetRequiredService<ISampleSchedulerBusiness>();

        [Fact]
        public async Task EnrollmentComplete_SchedulesEverySample_AndEachTimerSendsItsSample()
        {
            services.GetRequiredService<SampleSchedulerBusinessStartup>();

            await scheduler.Raise(Win32AgentEvent.EnrollmentStateComplete);

            Assert.Equal(28, timer.Subscriptions.Count);
            foreach (var subscription in timer.Subscriptions)
            {
                await subscription.Action();
            }

            Assert.Equal(28, sent.Select(s => s.Type).Distinct().Count());
            Assert.Contains((SampleType.AGENTSETTINGS, "V1"), sent);
            Assert.Contains((SampleType.ALERTQUERY, "V2"), sent);
        }

        [Fact]
        public async Task SentSamples_AreSavedWithTheirTime_V1WithTheSendersHash_V2AndFailedSendsWithNone_VpnCertStateNotAtAll()
        {
            await Business.SendAndSaveSampleScheduleAsync(SampleType.AGENTSETTINGS);
            await Business.SendAndSaveSampleScheduleAsync(SampleType.ALERTQUERY);
            await Business.SendAndSaveSampleScheduleAsync(SampleType.VPNCERTSTATE);
            sendSucceeds = false;
            await Business.SendAndSaveSampleScheduleAsync(SampleType.HARDWARE);

            var (agentSettings, alertQuery, hardware) = (SampleType.AGENTSETTINGS.ToString(), SampleType.ALERTQUERY.ToString(), SampleType.HARDWARE.ToString());
            Assert.Equal(new[] { (agentSettings, "hash:" + agentSettings), (alertQuery, ""), (hardware, "") }, saved.Select(s => (s.SampleType, s.SampleHash)));
            Assert.Equal(4, sent.Count);
            var at = DateTimeOffset.ParseExact(saved[0].LastSentTime, "yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal);
            Assert.InRange(DateTimeOffset.UtcNow - at, TimeSpan.Zero, TimeSpan.FromMinutes(1));
        }

        /// <summary>
        /// The samples' interval is the shared default, 360 minutes (no interval setting is stored).
        /// </summary>
        [Theory]
        [InlineData(null, false, "Every")]
        [InlineData(-10, false, "FromTime")]
        [InlineData(-420, false, "Random")]
        [InlineData(60, false, "Random")]
        [InlineData(-10, true, "Every")]
        public async Task Schedule_FollowsTheLastSentTime(int? lastSentOffsetMinutes, bool reassignment, string expected)
        {
            var last = DateTimeOffset.UtcNow.AddMinutes(lastSentOffsetMinutes ?? 0);
            lastSentTime = lastSentOffsetMinutes == null ? null : last.ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture);

            Assert.True(await Business.ScheduleAllSamplesAsync(reassignment));

            Assert.Equal(28, timer.Subscriptions.Count);
            Assert.All(timer.Subscriptions, s =>
            {
                Assert.Equal((expected, EventKey.SAMPLE, Recurrence.Seconds, 360 * 60), (s.Kind, s.EventKey, s.Recurrence, s.RecurrenceInterval));
                if (expected == "FromTime")
                {
                    Assert.InRange(s.At - last.AddMinutes(360), TimeSpan.FromSeconds(-1), TimeSpan.FromSeconds(1));
                }
            });
        }

        [Fact]
        public async Task ResetBusinessThreads_UnsubscribesEveryScheduledTimerOnce_AndOtherEventsScheduleNothing()
        {
            services.GetRequiredService<SampleSchedulerBusinessStartup>();
            await scheduler.Raise(Win32AgentEvent.Initialize_Setup);
            Assert.Empty(timer.Subscriptions);

            await scheduler.Raise(Win32AgentEvent.EnrollmentStateComplete);
            await scheduler.Reset();
            await scheduler.Reset();

            Assert.Equal(timer.Subscriptions.Select(s => s.Id).OrderBy(i => i), timer.Unsubscribed.OrderBy(i => i));
        }
    }

    /// <summary>
    /// Answers an interface's calls by member name (properties as get_Name); a plain value is handed back as
    /// the task the member returns.
    /// </summary>
    internal sealed class StandIn<T> : RealProxy
    {
        private readonly Func<string, object[], object> answer;

        private StandIn(Func<string, object[], object> answer) : base(typeof(T)) => this.answer = answer;

        public static T Of(Func<string, object[], object> answer) => (T)new StandIn<T>(answer).GetTransparentProxy();

        public override IMessage Invoke(IMessage msg)
        {
            var call = (IMethodCallMessage)msg;
            try
            {
                var returnType = ((MethodInfo)call.MethodBase).ReturnType;
                return new ReturnMessage(AsReturn(returnType, answer(call.MethodName, call.Args)), call.Args, call.ArgCount, call.LogicalCallContext, call);
            }
            catch (Exception e)
            {
                return new ReturnMessage(e, call);
            }
        }

        private static object AsReturn(Type returnType, object value)
        {
            if (value is Task || !typeof(Task).IsAssignableFrom(returnType))
            {
                return value == null && returnType.IsValueType && returnType != typeof(void) ? Activator.CreateInstance(returnType) : value;
            }

            if (!returnType.IsGenericType)
            {
                return Task.CompletedTask;
            }

            var resultType = returnType.GetGenericArguments()[0];
            var result = value ?? (resultType.IsValueType ? Activator.CreateInstance(resultType) : null);
            return typeof(Task).GetMethod(nameof(Task.FromResult)).MakeGenericMethod(resultType).Invoke(null, new[] { result });
        }
    }

    /// <summary>
    /// The service's task scheduler: raises the agent events it is told to.
    /// </summary>
    internal sealed class Scheduler : IWin32TaskScheduler
    {
        public event Func<Win32AgentContext, Task> OnWin32AgentEvent;
        public event Func<Task> ResetBusinessThreads;
        public IObservable<Win32AgentContext> AgentContext => throw new NotSupportedException();
        public CancellationToken Cancellation => CancellationToken.None;
        public ManualResetEvent ContinueUpgradeEvent { get; } = new ManualResetEvent(true);
        public ManualResetEvent AgentEnrolledEvent { get; } = new ManualResetEvent(false);
        public Task Raise(Win32AgentEvent agentEvent, bool reassignment = false) =>
            OnWin32AgentEvent?.Invoke(new Win32AgentContext { Event = agentEvent, Reassignment = reassignment }) ?? Task.CompletedTask;
        public Task Reset() => ResetBusinessThreads?.Invoke() ?? Task.CompletedTask;
    }

    /// <summary>
    /// The timer thread: records the subscriptions instead of running them.
    /// </summary>
    internal sealed class Timer : ITimerTask
    {
        public List<(int Id, string Kind, EventKey EventKey, int RecurrenceInterval, Recurrence Recurrence, DateTimeOffset At, Func<Task> Action)> Subscriptions { get; } =
            new List<(int, string, EventKey, int, Recurrence, DateTimeOffset, Func<Task>)>();

        public List<int> Unsubscribed { get; } = new List<int>();

        private int Add(string kind, EventKey eventKey, int recurrenceInterval, Recurrence recurrence, DateTimeOffset at, Func<Task> action)
        {
            Subscriptions.Add((Subscriptions.Count + 1, kind, eventKey, recurrenceInterval, recurrence, at, action));
            return Subscriptions.Count;
        }

        public int Subscribe(EventKey eventKey, int recurrenceInterval, Recurrence recurrence, Func<Task> actionMethod) =>
            Add("Every", eventKey, recurrenceInterval, recurrence, DateTimeOffset.MinValue, actionMethod);

        public int SubscribeAsyncFromTime(EventKey eventKey, DateTimeOffset dateTime, int recurrenceInterval, Recurrence recurrence, Func<Task> actionMethod) =>
            Add("FromTime", eventKey, recurrenceInterval, recurrence, dateTime, actionMethod);

        public int SubscribeAsyncFromRandomInterval(EventKey eventKey, int recurrenceInterval, Recurrence recurrence, Func<Task> actionMethod, int randomInterval = 3600) =>
            Add("Random", eventKey, recurrenceInterval, recurrence, DateTimeOffset.MinValue, actionMethod);

        public bool Unsubscribe(int id)
        {
            Unsubscribed.Add(id);
            return true;
        }

        public DateTimeOffset CalculateDateTimeForTheNextDayOfTheWeek(DateTimeOffset dateTime, ICollection<int> daysOfTheWeek, bool considerToday = true) => throw new NotSupportedException();
        public int GetThreadCountByEventKey(EventKey eventKey) => throw new NotSupportedException();
        public EventEntity GetEventInfoBySubscriptionId(int subscriptionId) => throw new NotSupportedException();
        public int Subscribe(EventKey eventKey, int recurrenceInterval, Recurrence recurrence, Action actionMethod) => throw new NotSupportedException();
        public int SubscribeAsyncFromTime(EventKey eventKey, DateTimeOffset dateTime, int recurrenceInterval, ICollection<int> listOfDays, Recurrence recurrence, Func<Task> actionMethod) => throw new NotSupportedException();
        public int SubscribeAsyncFromTime(EventKey eventKey, DateTimeOffset dateTime, ICollection<int> listOfDays, Recurrence recurrence, Func<Task> actionMethod) => throw new NotSupportedException();
        public int SubscribeFromTime(EventKey eventKey, DateTimeOffset dateTime, int recurrenceInterval, ICollection<int> listOfDays, Recurrence recurrence, Action actionMethod) => throw new NotSupportedException();
        public int SubscribeFromTime(string eventKey, DateTimeOffset dateTime, int recurrenceInterval, ICollection<int> listOfDays, Recurrence recurrence, Action actionMethod) => throw new NotSupportedException();
        public int SubscribeFromTime(EventKey eventKey, DateTimeOffset dateTime, ICollection<int> listOfDays, Recurrence recurrence, Action actionMethod) => throw new NotSupportedException();
        public int SubscribeFromTime(EventKey eventKey, DateTimeOffset dateTime, int recurrenceInterval, Recurrence recurrence, Action actionMethod) => throw new NotSupportedException();
        public bool UnsubscribeAllEvents() => throw new NotSupportedException();
        public bool UnsubscribeAllEvents(EventKey eventKey) => throw new NotSupportedException();
        public void UpdateEventTimeInterval(EventKey eventKey, int recurrenceInterval) => throw new NotSupportedException();
    }
}
