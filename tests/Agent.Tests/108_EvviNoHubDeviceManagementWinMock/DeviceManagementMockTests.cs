using System;
using EvviNo.Hub.Device.Management.Providers;
using EvviNo.Hub.Device.Management.WinMock.Extensions;
using EvviNo.Hub.Device.Management.WinMock.Providers;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Win32;
using VELVEREN.Win32.Utilities.FeatureHelper;
using VELVEREN.Win32.Utilities.RegistryManager;
using Xunit;

namespace Agent.Tests.DeviceManagementWinMock
{
    /// <summary>
    /// The mock reads HKLM\SOFTWARE\LANVAREN\Mocks (under Mono: /etc/mono/registry or the user's
    /// ~/.mono/registry). Each test writes what it needs there and removes the Mocks key after.
    /// </summary>
    public class DeviceManagementMockTests : IDisposable
    {
        private const string MocksPath = @"SOFTWARE\LANVAREN\Mocks";
        private readonly RegistryKey baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
        private readonly RegistryKey mocks;

        public DeviceManagementMockTests()
        {
            baseKey.DeleteSubKeyTree(MocksPath, false);
            mocks = baseKey.CreateSubKey(MocksPath);
        }

        public void Dispose()
        {
            mocks.Dispose();
            baseKey.DeleteSubKeyTree(MocksPath, false);
            using (var feature = baseKey.OpenSubKey(FeatureHelperInternal.FeatureBaseRegKey, true))
            {
                feature?.DeleteValue("Feature.MockDeviceManagement", false);
            }
        }

        [Fact]
        public void AddDeviceManagement_ChoosesTheMockOnlyWhenTheFeatureIsOn()
        {
            Assert.IsType<DeviceManagementProviderMock>(Provider(mockFeature: true));
            Assert.IsType<DeviceManagementProvider>(Provider(mockFeature: false));
        }

        [Fact]
        public void MockProvider_ReturnsTheDeviceDataWrittenToTheRegistry()
        {
            Write("Bios", ("Manufacturer", "Contoso"), ("SMBIOSMajorVersion", 3), ("PrimaryBIOS", "True"), ("ReleaseDate", "2021-05-04"));
            Write("OperatingSystem", ("Caption", "Windows 10 Pro"), ("BuildNumber", "19045"), ("TotalVisibleMemorySize", "16777216"));
            Write(@"Battery\0", ("DeviceID", "BAT0"), ("EstimatedChargeRemaining", 87), ("DesignVoltage", "12000"));
            Write("Tpm", ("SpecVersion", "2.0"), ("IsActivated", "True"), ("IsOwned", "false"), ("Provision", "5"));
            Write(@"DiskDrive\0", ("DeviceID", @"\\.\PHYSICALDRIVE0"), ("Size", "512110190592"));
            Write(@"DiskDrive\0\1", ("Name", "Disk #0, Partition #1"), ("BootPartition", "True"));
            Write(@"DiskDrive\0\1\C", ("DeviceID", "C:"), ("FreeSpace", "1024"), ("FileSystem", "NTFS"));
            var provider = Provider(mockFeature: true);

            var bios = provider.GetBios();
            Assert.Equal(("Contoso", (ushort)3, true, new DateTime(2021, 5, 4)), (bios.Manufacturer, bios.SMBIOSMajorVersion, bios.PrimaryBIOS, bios.ReleaseDate));
            var os = provider.GetOperatingSystem();
            Assert.Equal(("Windows 10 Pro", "19045", 16777216UL), (os.Caption, os.BuildNumber, os.TotalVisibleMemorySize));
            var battery = Assert.Single(provider.GetBatteries());
            Assert.Equal(("BAT0", (ushort)87, 12000UL), (battery.DeviceID, battery.EstimatedChargeRemaining, battery.DesignVoltage));
            var tpm = provider.GetTpm();
            Assert.Equal(("2.0", true, false, 5u), (tpm.SpecVersion, tpm.IsActivated().IsActivated, tpm.IsOwned().IsOwned, tpm.Provision(false, true).Information));
            var drive = Assert.Single(provider.GetDiskDrivesAndAssociates());
            var partition = Assert.Single(drive.AssociatedDiskPartitions);
            var disk = Assert.Single(partition.AssociatedLogicalDisks);
            Assert.Equal((512110190592UL, true, "C:", 1024UL, "NTFS"), (drive.Size, partition.BootPartition, disk.DeviceID, disk.FreeSpace, disk.FileSystem));
        }

        [Fact]
        public void MockProvider_WithoutMockKeys_ReturnsNullOrEmpty()
        {
            var provider = Provider(mockFeature: true);

            Assert.Null(provider.GetBios());
            Assert.Null(provider.GetTpm());
            Assert.Null(provider.GetProcessor());
            Assert.Empty(provider.GetBatteries());
            Assert.Empty(provider.GetDiskDrivesAndAssociates());
            Assert.Empty(provider.GetEncryptableVolumes());
        }

        [Fact]
        public void MockProvider_MultiStringValuesFillTheArrayProperties()
        {
            Write("Bios", ("SerialNumber", "SERIAL-0001"), ("BIOSVersion", new[] { "CONTOSO - 1", "1.20" }), ("BiosCharacteristics", new[] { "7", "11" }));

            var bios = Provider(mockFeature: true).GetBios();

            Assert.Equal("SERIAL-0001", bios.SerialNumber);
            Assert.Equal(new[] { "CONTOSO - 1", "1.20" }, bios.BIOSVersion);
            Assert.Equal(new ushort[] { 7, 11 }, bios.BiosCharacteristics);
        }

        [Fact]
        public void MockProvider_ValueThatDoesNotConvert_LosesThatItemOnly()
        {
            Write("Bios", ("Manufacturer", "Contoso"), ("SMBIOSMajorVersion", "three"));
            Write("ComputerSystem", ("Model", "Surface"), ("NumberOfProcessors", 1));
            Write("Processor");
            var provider = Provider(mockFeature: true);

            Assert.Null(provider.GetBios());
            Assert.Equal(("Surface", 1u), (provider.GetComputerSystem().Model, provider.GetComputerSystem().NumberOfProcessors));
            // A Processor key without subkeys gives no processor rather than an error.
            Assert.Null(provider.GetProcessor());
        }

        [Fact]
        public void Tpm_ValuesThatAreNotBooleansOrNumbers_ReadAsFalseAndZero()
        {
            Write("Tpm", ("IsActivated", "yes"), ("Provision", "-3"));
            var tpm = Provider(mockFeature: true).GetTpm();

            Assert.Equal((0u, false), tpm.IsActivated());
            Assert.Equal((0u, false), tpm.IsOwned());
            Assert.Equal((0u, 0u), tpm.Provision(true, false));
            Assert.Equal("True", mocks.OpenSubKey("Tpm").GetValue("forceClear_Allowed"));
        }

        [Fact]
        public void Tpm_CommandsChangeWhatItsQueriesReport()
        {
            Write("Tpm");
            var tpm = Provider(mockFeature: true).GetTpm();

            tpm.TakeOwnership("auth==");
            Assert.Equal(((0u, true), (0u, "auth==")), (tpm.IsOwned(), tpm.GetOwnerAuth()));
            tpm.Clear("auth==");
            Assert.False(tpm.IsOwned().IsOwned);
        }

        [Fact]
        public void EncryptableVolume_EncryptDecryptAndKeyProtectors()
        {
            Write(@"EncryptableVolume\C", ("DriveLetter", "C:"), ("ProtectionStatus", "1"));
            var volume = Assert.Single(Provider(mockFeature: true).GetEncryptableVolumes());

            Assert.Equal(("C:", 0u, (0u, 1u)), (volume.DriveLetter, volume.Encrypt(1, 7), volume.GetProtectionStatus()));
            Assert.Equal((0u, 1u, 1u, 30u, 0u, 0u), volume.GetConversionStatus(0));
            Assert.Equal(7u, volume.GetEncryptionMethod().Item2);
            volume.Decrypt();
            Assert.Equal((0u, 0u, 0u, 0u, 0u, 0u), volume.GetConversionStatus(0));

            var (_, id) = volume.ProtectKeyWithNumericalPassword("recovery", "111111-222222");
            Assert.Equal(((0u, 3u), (0u, "111111-222222")), (volume.GetKeyProtectorType(id), volume.GetKeyProtectorNumericalPassword(id)));
            volume.DeleteKeyProtector(id);
            Assert.Equal((0u, ""), volume.GetKeyProtectorNumericalPassword(id));
        }

        [Fact]
        public void EncryptableVolume_UnsetProtectorSlots_AreNotAvailable_AndDeletesSkipThem()
        {
            Write(@"EncryptableVolume\C", ("DriveLetter", "C:"));
            var volume = Assert.Single(Provider(mockFeature: true).GetEncryptableVolumes());
            var (_, id) = volume.ProtectKeyWithNumericalPassword("recovery", "111111-222222");

            Assert.Equal(((0u, true), (0u, false)), (volume.IsKeyProtectorAvailable(3), volume.IsKeyProtectorAvailable(1)));
            // An empty protector id names no slot, unset ones included.
            Assert.Equal(((0u, 0u), 0u), (volume.GetKeyProtectorType(""), volume.DeleteKeyProtector("")));
            Assert.Equal((0u, true), volume.IsKeyProtectorAvailable(3));
            Assert.Equal(0u, volume.DeleteKeyProtectors());
            Assert.Equal(((0u, ""), (0u, false)), (volume.GetKeyProtectorNumericalPassword(id), volume.IsKeyProtectorAvailable(3)));
        }

        [Fact]
        public void ProcessAndService_AreFoundByPidAndNameAndKeepWhatTheyAreTold()
        {
            Write(@"Process\4321", ("Name", "explorer.exe"), ("Domain", "CONTOSO"), ("User", "alice"));
            Write(@"Service\w32time", ("StartMode", "Auto"));
            var provider = Provider(mockFeature: true);

            Assert.Equal((0u, "CONTOSO", "alice"), provider.GetProcess(4321).GetOwner());
            Assert.Null(provider.GetProcess(1));
            Assert.Equal(0u, provider.GetService("w32time").ChangeStartMode("Manual"));
            Assert.Equal("Manual", provider.GetService("w32time").StartMode);
            Assert.Null(provider.GetService("absent"));
        }

        /// <summary>
        /// The provider as the agent resolves it: its registry manager and its registry-backed
        /// feature helper, with Feature.MockDeviceManagement set under HKLM\SOFTWARE\LANVAREN\Feature.
        /// </summary>
        private static IDeviceManagementProvider Provider(bool mockFeature)
        {
            var services = new ServiceCollection()
                .AddLogging()
                .AddSingleton<IRegistryManager, RegistryManager>()
                .AddSingleton<IFeatureHelperInternal, FeatureHelperInternal>();
            services.AddDeviceManagement();
            var provider = services.BuildServiceProvider();
            provider.GetService<IFeatureHelperInternal>().SetFeatureKeyValue("Feature.MockDeviceManagement", mockFeature);
            return provider.GetService<IDeviceManagementProvider>();
        }

        private void Write(string path, params (string name, object value)[] values)
        {
            using (var key = mocks.CreateSubKey(path))
            {
                foreach (var (name, value) in values)
                {
                    key.SetValue(name, value);
                }
            }
        }
    }
}
