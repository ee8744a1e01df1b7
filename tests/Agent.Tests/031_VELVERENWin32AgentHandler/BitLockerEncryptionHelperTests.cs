using System;
using System.IO;
using System.Threading.Tasks;
using Core.Business;
using Core.Model;
using EvviNo.Hub.Sdk.ClientPlatform.MicrosoftPluginResolver;
using EvviNo.Hub.Win32Agent.DI;
using LanvaRen.UEM.SamplesDataModel.BitLocker;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.Win32;
using VELVEREN.Win32.AgentHandler.Interrogator.Bitlocker;
using VELVEREN.Win32.Utilities.FeatureHelper;
using VELVEREN.Win32.Utilities.Platforms.Windows.Environment;
using Xunit;

namespace Agent.Tests.AgentHandler
{
    /// <summary>
    /// What the disk encryption sample reports of BitLocker, from volumes written to 108's registry-backed mock
    /// (HKLM\SOFTWARE\LANVAREN\Mocks\EncryptableVolume) and protectors kept in the agent's database.
    /// </summary>
    public class BitLockerEncryptionHelperTests : IDisposable
    {
        private const string MocksPath = @"SOFTWARE\LANVAREN\Mocks";

        private readonly string commonData = Path.Combine(Path.GetTempPath(), "bitlocker_" + Guid.NewGuid().ToString("N"));

        private readonly RegistryKey baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);

        private readonly ServiceProvider services;

        public BitLockerEncryptionHelperTests()
        {
            baseKey.DeleteSubKeyTree(MocksPath, false);
            var collection = new ServiceCollection().AddLogging();
            VELVEREN.Win32.NortaRia.Program.RegisterServices(collection, new PluginResolver()).AddServiceBusinessToCollection();
            collection.AddSingleton<IEnvironmentWrapper>(new CommonDataIn(commonData));
            services = collection.BuildServiceProvider();
            services.GetRequiredService<IFeatureHelperInternal>().SetFeatureKeyValue("Feature.MockDeviceManagement", true);
        }

        public void Dispose()
        {
            services.DisposeAsync().AsTask().Wait();
            baseKey.DeleteSubKeyTree(MocksPath, false);
            using (var feature = baseKey.OpenSubKey(FeatureHelperInternal.FeatureBaseRegKey, true))
            {
                feature?.DeleteValue("Feature.MockDeviceManagement", false);
            }

            baseKey.Dispose();
            if (Directory.Exists(commonData))
            {
                Directory.Delete(commonData, true);
            }
        }

        [Fact]
        public async Task RecoveryKey_OfTheAddedProtector_IsReturned()
        {
            Volume("C", ("DriveLetter", "C:"), ("VolumeType", "0"), ("{P1}", "111111-222222"));
            await services.GetRequiredService<IBitLockerProtectorBusiness>()
                .SaveBitLockerProtectorAsync(new BitLockerProtectorModel { ProtectorId = "{P1}", Status = BitlockerProtectorStatus.Added.ToString() });

            Assert.Equal("111111-222222", await services.GetRequiredService<IBitLockerEncryptionHelper>().GetUserBitLockerRecoveryKeyAsync());
        }

        [Fact]
        public void DecryptionPercentage_IsTheAverageDecryptedShareOfTheVolumes()
        {
            // Decrypting, with 60 % and 80 % still encrypted: 40 % and 20 % are done.
            Volume("C", ("DriveLetter", "C:"), ("VolumeType", "0"), ("ConversionStatus", "3"), ("EncryptionPercentage", "60"));
            Volume("D", ("DriveLetter", "D:"), ("VolumeType", "1"), ("ConversionStatus", "3"), ("EncryptionPercentage", "80"));

            var details = services.GetRequiredService<IBitLockerEncryptionHelper>().GetBitLockerDetails(DriveState.DecryptionInProgress);

            Assert.Equal(30, details.EncryptDecryptPercentage);
        }

        [Theory]
        [InlineData(0u, ConversionStatusType.FullyDecrypted)]
        [InlineData(1u, ConversionStatusType.FullyEncrypted)]
        [InlineData(2u, ConversionStatusType.EncryptionInProgress)]
        [InlineData(3u, ConversionStatusType.DecryptionInProgress)]
        [InlineData(4u, ConversionStatusType.Paused)]
        [InlineData(5u, ConversionStatusType.Paused)]
        public void ConversionStatus_OfTheVolume_IsReportedByWhatThePlatformsStatusMeans(uint status, ConversionStatusType expected)
        {
            var helper = new DriveManagementObjectHelper(null, NullLogger<DriveManagementObjectHelper>.Instance);

            Assert.Equal(expected, helper.GetConversionStatus(true, status));
        }

        private void Volume(string name, params (string name, object value)[] values)
        {
            using (var key = baseKey.CreateSubKey(MocksPath + @"\EncryptableVolume\" + name))
            {
                foreach (var (valueName, value) in values)
                {
                    key.SetValue(valueName, value);
                }
            }
        }
    }
}
