using System.Collections.Generic;
using System.Threading.Tasks;
using Core.Business;
using Core.Model;
using EvviNo.Hub.Win32Agent.DI;
using EvviNo.WUA.DorriVel.SampleScheduler.Interfaces;
using Microsoft.Extensions.DependencyInjection;
using VELVEREN.Win32.Utilities.OverrideConfig;
using Xunit;
using SampleType = VELVEREN.Win32.Agent.Entity.SampleType;

namespace Agent.Tests.DorriVel
{
    /// <summary>
    /// A sample's interval: the config override, else the agent setting of its key, else its fixed interval,
    /// else the shared default.
    /// </summary>
    public class SampleIntervalTests
    {
        private readonly Dictionary<string, object> overrides = new Dictionary<string, object>();
        private readonly Dictionary<string, string> settings = new Dictionary<string, string>();

        private ISampleIntervalBusiness Intervals => new ServiceCollection()
            .AddLogging()
            .AddSingleton(StandIn<IOverrideConfig>.Of((name, args) => overrides.TryGetValue((string)args[0], out var value) ? value : null))
            .AddSingleton(StandIn<IAgentSettingBusiness>.Of((name, args) =>
                settings.TryGetValue((string)args[0], out var value) ? new AgentSettingModel { Key = (string)args[0], Value = value } : null))
            .AddServiceBusinessToCollection()
            .BuildServiceProvider()
            .GetRequiredService<ISampleIntervalBusiness>();

        [Fact]
        public async Task TheOverrideComesFirst_ThenTheSettingOfTheSamplesKey_WhichSomeSamplesShare()
        {
            settings["BiosSample"] = "45";
            settings["CustomAttributeSample"] = "90";
            Assert.Equal((45, 90), (await Intervals.GetSampleIntervalAsync(SampleType.Bios), await Intervals.GetSampleIntervalAsync(SampleType.Memory)));

            overrides["BiosSample"] = 30;
            Assert.Equal(30, await Intervals.GetSampleIntervalAsync(SampleType.Bios));
        }

        [Fact]
        public async Task WithoutOverrideOrSetting_AFixedIntervalApplies_ElseTheDefault_WhichIsNeverBelowOne()
        {
            settings["Win32DataSampleInterval"] = "-5";
            settings["BiosSample"] = "0";

            Assert.Equal(1440, await Intervals.GetSampleIntervalAsync(SampleType.UnmanagedDevice));
            Assert.Equal(360, await Intervals.GetSampleIntervalAsync(SampleType.Bios));
        }
    }
}
