using System;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Threading.Tasks;
using EvviNo.Hub.Win32Agent.DI;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.Win32;
using VELVEREN.Win32.Utilities;
using VELVEREN.Win32.Utilities.DeviceEventPublisher;
using VELVEREN.Win32.Utilities.RegistryManager;
using Xunit;

namespace Agent.Tests.Win32Utilities
{
    /// <summary>
    /// The timer that sends the stored device events, against Mono's registry.
    /// </summary>
    public class ScheduledEventPublisherTests : IDisposable
    {
        private const string AgentKey = @"SOFTWARE\LANVAREN";
        private const string IntervalValue = "DeviceEventLogReportingInterval";

        private readonly ServiceProvider services = new ServiceCollection().AddLogging().AddWin32UtilitiesCore().BuildServiceProvider();

        public void Dispose()
        {
            using (var baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
            using (var key = baseKey.OpenSubKey(AgentKey, true))
            {
                key?.DeleteValue(IntervalValue, false);
            }

            services.Dispose();
        }

        [Fact]
        public async Task TheReportingIntervalSetInTheRegistry_IsTheTimersInterval()
        {
            var registry = services.GetRequiredService<IRegistryManager>();
            registry.SetValue<int>(AgentKey, IntervalValue, 60);
            var timers = new Timers();
            var publisher = new ScheduledEventPublisher(null, null, timers.Create(), registry, NullLogger<ScheduledEventPublisher>.Instance);

            await publisher.StartAsync();

            Assert.Equal(60, timers.Interval);
        }

        /// <summary>Takes down the interval of each timer subscribed.</summary>
        private sealed class Timers : RealProxy
        {
            public Timers() : base(typeof(ITimerTask))
            {
            }

            public int? Interval { get; private set; }

            public ITimerTask Create() => (ITimerTask)GetTransparentProxy();

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                if (call.MethodName == nameof(ITimerTask.SubscribeAsyncFromTime) && call.ArgCount == 5)
                {
                    Interval = (int)call.Args[2];
                    return new ReturnMessage(1, null, 0, call.LogicalCallContext, call);
                }

                var type = ((MethodInfo)call.MethodBase).ReturnType;
                return new ReturnMessage(type.IsValueType && type != typeof(void) ? Activator.CreateInstance(type) : null, null, 0, call.LogicalCallContext, call);
            }
        }
    }
}
