using System;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using Microsoft.Extensions.Logging.Abstractions;
using VELVEREN.Win32.Utilities;
using VELVEREN.Win32.Utilities.AppDeferralManagement;
using Xunit;

namespace Agent.Tests.Win32Utilities
{
    /// <summary>
    /// The texts of the notice that an app install was deferred.
    /// </summary>
    public class AppDeferralNotificationManagerTests
    {
        [Fact]
        public void ADeadlineDaysAway_IsToldWithItsDate_NotAsTodayOrTomorrow()
        {
            var manager = new AppDeferralNotificationManager(Unused<IIpcHelper>.Create(), null, NullLogger<AppDeferralNotificationManager>.Instance);
            var deadline = DateTime.Now.AddDays(3);

            var text = manager.FormatAppDeferralString("{AppName} installs at {TimeAndDay}.", "Editor", 2, deadline);

            Assert.Equal($"Editor installs at {deadline.ToShortTimeString()}, {deadline.ToShortDateString()}.", text);
        }

        /// <summary>A service the formatting never calls.</summary>
        private sealed class Unused<T> : RealProxy where T : class
        {
            private Unused() : base(typeof(T))
            {
            }

            public static T Create() => (T)new Unused<T>().GetTransparentProxy();

            public override IMessage Invoke(IMessage msg) => throw new NotSupportedException(((IMethodCallMessage)msg).MethodName);
        }
    }
}
