using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Core.Business;
using Core.Model;
using EvviNo.Hub.Win32Agent.DI;
using EvviNo.WUA.DorriVel.BaselineScheduler.Interfaces;
using Microsoft.Extensions.DependencyInjection;
using VELVEREN.Win32.BaselineGPO.Interface;
using VELVEREN.Win32.BaselineGPO.Model;
using Xunit;

namespace Agent.Tests.DorriVel
{
    /// <summary>
    /// The baseline scheduler as the service registers it: legacy handlers, or the baselines already on the
    /// device when they come through DSM; the baseline client and helper are stand-ins.
    /// </summary>
    public class BaselineSchedulerTests
    {
        private readonly List<(string Name, object[] Args)> calls = new List<(string, object[])>();
        private bool viaDsm;
        private bool userSession = true;
        private string interval;

        private IBaselineSchedulerBusiness Business => new ServiceCollection()
            .AddLogging()
            .AddSingleton(StandIn<IBaselineClient>.Of((name, args) =>
            {
                calls.Add((name, args));
                return null;
            }))
            .AddSingleton(StandIn<IBaselineHelper>.Of((name, args) => name == nameof(IBaselineHelper.IsBaselineDeliveryViaDsmSupported) ? viaDsm : userSession))
            .AddSingleton(StandIn<IAgentSettingBusiness>.Of((name, args) => interval == null ? null : new AgentSettingModel { Key = (string)args[0], Value = interval }))
            .AddServiceBusinessToCollection()
            .BuildServiceProvider()
            .GetRequiredService<IBaselineSchedulerBusiness>();

        private static string ProcessName => Process.GetCurrentProcess().ProcessName;

        [Fact]
        public async Task ScheduledRuns_GoThroughTheLegacyHandlers()
        {
            var business = Business;

            await business.ExecuteBaselineAsync();
            await business.ReapplyBaselineAsync(forceReapply: true);
            await business.ApplyUserBaselineAsync();

            Assert.Equal(new[] { new object[] { ProcessName, false, false, false }, new object[] { ProcessName, true, true, false }, new object[] { ProcessName, false, false, true } },
                calls.Select(c => c.Args));
            Assert.All(calls, c => Assert.Equal(nameof(IBaselineClient.ProcessHandlersAsync), c.Name));
        }

        [Fact]
        public async Task ThroughDsm_OnlyTheBaselinesOnTheDeviceAreReapplied_NeverForced_AndUserPoliciesOnlyInAUserSession()
        {
            viaDsm = true;
            var business = Business;

            await business.ExecuteBaselineAsync();
            await business.ReapplyBaselineAsync(forceReapply: true);
            Assert.Empty(calls);

            userSession = false;
            await business.ReapplyBaselineAsync();
            await business.ApplyUserBaselineAsync();
            userSession = true;
            await business.ApplyUserBaselineAsync();

            var configurations = calls.Select(c => (BaselineConfiguration)Assert.Single(c.Args)).ToList();
            Assert.Equal(new[] { (true, false, false), (false, true, true) },
                configurations.Select(c => (c.Reapply, c.IsActiveUserSession, c.OnlyApplyUserSession)));
            Assert.All(configurations, c => Assert.False(c.ForceReapply));
        }

        [Fact]
        public async Task PendingReboot_CompletesRebootAndLogoutBaselines_PendingLogout_OnlyLogoutOnes()
        {
            var business = Business;

            await business.UpdatePendingRebootBaselinesAsync();
            await business.UpdatePendingLogoutBaselinesAsync();

            Assert.Equal(new[] { new object[] { ProcessName, true, true, "ApplyBaselinesPendingReboot" }, new object[] { ProcessName, false, true, "ApplyBaselinesPendingLogout" } },
                calls.Select(c => c.Args));
        }

        [Theory]
        [InlineData(null, 360)]
        [InlineData("0", 360)]
        [InlineData("120", 120)]
        public async Task DataSampleInterval_IsTheStoredOne_WhenPositive(string stored, int expected)
        {
            interval = stored;

            Assert.Equal(expected, await Business.GetDataSampleIntervalAsync());
        }
    }
}
