using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using Core.Business;
using Core.Model;
using EvviNo.Hub.Sdk.ClientPlatform.MicrosoftPluginResolver;
using EvviNo.Hub.Win32Agent.DI;
using Microsoft.Extensions.DependencyInjection;
using VELVEREN.Win32.AgentHandler.Interrogator;
using VELVEREN.Win32.Utilities.Platforms.Windows.Environment;
using Xunit;

namespace Agent.Tests.AgentHandler
{
    /// <summary>
    /// The profile list sample built from the profiles kept in the agent's database (a folder of the test's own).
    /// </summary>
    public class ProfileListSampleTests : IDisposable
    {
        private readonly string commonData = Path.Combine(Path.GetTempPath(), "profiles_" + Guid.NewGuid().ToString("N"));

        private readonly ServiceProvider services;

        public ProfileListSampleTests()
        {
            var collection = new ServiceCollection().AddLogging();
            VELVEREN.Win32.NortaRia.Program.RegisterServices(collection, new PluginResolver()).AddServiceBusinessToCollection();
            collection.AddSingleton<IEnvironmentWrapper>(new CommonDataIn(commonData));
            services = collection.BuildServiceProvider();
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
        public async Task ProfileName_LengthFieldCountsItsUtf8Bytes()
        {
            var profile = new ProfilexModel { Name = "B\u00fcro", UniqueId = "u1", ProfileContext = "Device" };
            profile.SetUserSidIfUserContextProfileOrDefault(null);
            await services.GetRequiredService<IProfilexBusiness>().SaveProfilexBusinessAsync(profile);

            var message = (await ActivatorUtilities.CreateInstance<ProfileListSample>(services).PrepareSamplesAsync()).SampleMessage;

            // 18 header bytes, sample type and subtype (4 each), then the name's length; the lengths and the
            // flags and payload count (7 shorts) come before the name itself.
            Assert.Equal("B\u00fcro", Encoding.UTF8.GetString(message, 40, BitConverter.ToInt16(message, 26)));
        }
    }
}
