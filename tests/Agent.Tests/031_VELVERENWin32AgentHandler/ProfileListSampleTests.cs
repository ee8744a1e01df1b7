using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;
using Agent.Tests.DesiredStateManagement;
using Core.Business;
using Core.Model;
using EvviNo.Hub.Sdk.ClientPlatform.MicrosoftPluginResolver;
using EvviNo.Hub.Win32Agent.DI;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.AgentHandler.Interrogator;
using VELVEREN.Win32.Unified.Handlers;
using VELVEREN.Win32.Utilities.FeatureHelper;
using VELVEREN.Win32.Utilities.GenericHelper;
using VELVEREN.Win32.Utilities.Platforms.Windows.Environment;
using Xunit;

namespace Agent.Tests.AgentHandler
{
    /// <summary>
    /// The profile list sample built from the profiles kept in the agent's database (a folder of the test's own),
    /// and the certificate list sample built from the credential profiles.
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

        [Fact]
        public async Task CertificateList_KeepsTheMatchesFoundBeforeAProfileThatCannotBeRead()
        {
            var certificate = new X509Certificate2(Convert.FromBase64String(CertificateData));
            var profile = new ProfilexModel { UniqueId = "u1", ProfileContext = "Device" };
            profile.SetUserSidIfUserContextProfileOrDefault(null);
            var (handler, helper, profiles, groups, provider, reader) = (new Fake<IUnifiedHandler>(), new Fake<IHelper>(), new Fake<IProfilexBusiness>(),
                new Fake<IProfileGroupBusiness>(), new Fake<IServiceProvider>(), new Fake<ICertificateListSampleX509Certificate2CollectionReader>());
            handler.Handlers["GetAgentBehaviourTypeAsync"] = _ => Task.FromResult(AgentBehaviourType.Windows_Common);
            profiles.Handlers["SelectAllProfilexAsync"] = _ => Task.FromResult(new[] { profile });
            groups.Handlers["SelectProfileGroupsAsync"] = _ => Task.FromResult(new[]
            {
                new ProfileGroupModel { Id = "g1", Type = "com.lanvaren.winrt.certificate" }, new ProfileGroupModel { Id = "g2", Type = "com.lanvaren.winrt.certificate" }
            });
            provider.Handlers["GetService"] = args => (Type)args[0] == typeof(IProfilexBusiness) ? (object)profiles.Object : groups.Object;
            // The second profile names a store the agent does not know.
            helper.Handlers["GetProfileSettingsAsync"] = args => Task.FromResult(new Dictionary<string, string>
            {
                ["CertificateThumbprint"] = certificate.Thumbprint, ["CertificateData"] = CertificateData, ["StoreLocation"] = "2", ["CertificateStore"] = (string)args[0] == "g1" ? "MY" : "OTHER"
            });
            reader.Handlers["ReadCertificates"] = _ => new X509Certificate2Collection(certificate);
            var sample = (CertificateListSample)typeof(CertificateListSample).GetConstructors(BindingFlags.NonPublic | BindingFlags.Instance).Single().Invoke(new object[]
            {
                handler.Object, new Fake<IFeatureHelper>().Object, helper.Object, new Fake<IUserMapBusiness>().Object, NullLogger<CertificateListSample>.Instance, provider.Object, reader.Object
            });

            var message = (await sample.PrepareSamplesAsync()).SampleMessage;

            Assert.Equal(certificate.RawData, message.Skip(message.Length - certificate.RawData.Length));
        }

        private const string CertificateData =
            "MIIBgjCCASmgAwIBAgIUaAStZqW/f8d2CtGEnh2q2oqC8LIwCgYIKoZIzj0EAwIwFzEVMBMGA1UEAwwMQ29udG9zbyBXaWZpMB4XDTI2MTIyMTAxNDAyMloXDTM2MTIxODAxNDAyMlowFzEVMBMGA1UEAwwMQ29udG9zbyBXaWZpMFkwEwYHKoZIzj0CAQYIKoZIzj0DAQcDQgAEImsDBq1+8x3o0I/lpoSAP3RzBqb+KOiytr43OvIJ5FiVF+prM7/uNjlolWxv+x5yr4kyXsas3nRZiF5trE9p86NTMFEwHQYDVR0OBBYEFIW03CgyHXsro1Cp8I4Vqi0ycgz0MB8GA1UdIwQYMBaAFIW03CgyHXsro1Cp8I4Vqi0ycgz0MA8GA1UdEwEB/wQFMAMBAf8wCgYIKoZIzj0EAwIDRwAwRAIgGKTcrX/dvzAAktOqiwbNCJMnbAdfvZnXypFOitiBayICIC2dSYDFZ/wJqZZxCzqcVCLPvxe3Eg1ujlG1Da8y5En7";
    }
}
