using System;
using Agent.Tests.DorriVel;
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
            var manager = new AppDeferralNotificationManager(StandIn<IIpcHelper>.Of((name, args) => throw new NotSupportedException(name)), null, NullLogger<AppDeferralNotificationManager>.Instance);
            var deadline = DateTime.Now.AddDays(3);

            var text = manager.FormatAppDeferralString("{AppName} installs at {TimeAndDay}.", "Editor", 2, deadline);

            Assert.Equal($"Editor installs at {deadline.ToShortTimeString()}, {deadline.ToShortDateString()}.", text);
        }
    }
}
