using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using EvviNo.Hub.Sdk.ClientPlatform.MicrosoftPluginResolver;
using EvviNo.Hub.Win32Agent.DI;
using Microsoft.Extensions.DependencyInjection;
using VELVEREN.Win32.AgentHandler.Interrogator.Sender;
using VELVEREN.Win32.Utilities.FeatureHelper;
using VELVEREN.Win32.Utilities.Platforms.Windows.Environment;
using VELVEREN.Win32.Utilities.Samples;
using Xunit;
using SampleType = VELVEREN.Win32.Agent.Entity.SampleType;

namespace Agent.Tests.AgentHandler
{
    /// <summary>
    /// The samples the sample scheduler (049) sends on its timers, by the names it gives them, reach what builds them:
    /// the first sender's message factory and the second sender's registered samples (the agent's registrations,
    /// the device read from 108's registry-backed mock; the workflow sample, DEVICEERRORSCOLLECTOR, needs the
    /// workflow engine's registrations, which scan the loaded assemblies and so take in this test assembly's handlers).
    /// </summary>
    public class ScheduledSamplesTests : IDisposable
    {
        private readonly string commonData = Path.Combine(Path.GetTempPath(), "scheduled_" + Guid.NewGuid().ToString("N"));

        private readonly ServiceProvider services;

        public ScheduledSamplesTests()
        {
            var collection = new ServiceCollection().AddLogging();
            VELVEREN.Win32.NortaRia.Program.RegisterServices(collection, new PluginResolver()).AddServiceBusinessToCollection();
            collection.AddSingleton<IEnvironmentWrapper>(new CommonDataIn(commonData));
            services = collection.BuildServiceProvider();
            services.GetRequiredService<IFeatureHelperInternal>().SetFeatureKeyValue("Feature.MockDeviceManagement", true);
        }

        public void Dispose()
        {
            services.DisposeAsync().AsTask().Wait();
            if (Directory.Exists(commonData))
            {
                Directory.Delete(commonData, true);
            }
        }

        [Fact]
        public async Task EverySampleTheSchedulerSends_HasItsBuilder()
        {
            var factory = services.GetRequiredService<ISampleMessageFactory>();
            foreach (var sample in new[]
            {
                SampleType.AGENTSETTINGS, SampleType.APPINFO, SampleType.NETWORKDEVICE, SampleType.NETWORKSETTING, SampleType.SERVICEPROTECTIONSPAYLOAD,
                SampleType.WINDOWSINTEGRATION, SampleType.WINDOWSCLOUDMANAGEMENT, SampleType.CERTPROFILEV2, SampleType.CHECKINDEVICEMANAGEMENTAPI,
                SampleType.DEVICEINFORMATION, SampleType.ENGINECOMPLIANCE, SampleType.GEOLOCATION, SampleType.HARDWARE
            })
            {
                await factory.GetSampleMessageAsync(sample);
            }

            var samples = services.GetRequiredService<ISampleFactory>();
            Assert.All(new[]
            {
                SampleType.ALERTQUERY, SampleType.GETMSIXAPPS, SampleType.POLICYMANAGEMENTV2, SampleType.DEVICESENSORSAMPLE,
                SampleType.ENROLLMENTSTATUS, SampleType.HOSTREQUEST, SampleType.COMPLIANCEPOLICY, SampleType.PROMPTCREDENTIAL, SampleType.WINDOWSFIREWALLSTATUS,
                SampleType.WINDOWSADMXPOLICIES, SampleType.STAGINGWIFIPROVISIONING, SampleType.VPNCERTSTATE, SampleType.IFWFINAL, SampleType.PRODUCTPROVISIONING
            }, sample => Assert.NotNull(samples.GetSampleInstance(sample)));
        }
    }

    /// <summary>The machine's common application data folder (where the agent keeps its database), moved to a folder of the test's own.</summary>
    internal sealed class CommonDataIn : IEnvironmentWrapper
    {
        private readonly string folder;

        public CommonDataIn(string folder) => this.folder = folder;

        public string GetFolderPath(Environment.SpecialFolder specialFolder) =>
            specialFolder == Environment.SpecialFolder.CommonApplicationData ? folder : Environment.GetFolderPath(specialFolder);
    }
}
