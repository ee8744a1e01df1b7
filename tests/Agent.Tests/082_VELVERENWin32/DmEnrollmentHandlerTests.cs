using System;
using EvviNo.Hub.Win32Agent.DI;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Win32;
using VELVEREN.Win32.Utilities.MDMRegistration;
using Xunit;

namespace Agent.Tests.Win32Utilities
{
    /// <summary>
    /// The MDM enrollment handler against Mono's registry, where mdmregistration.dll is not there: the device is
    /// not MDM enrolled.
    /// </summary>
    public class DmEnrollmentHandlerTests : IDisposable
    {
        private const string Accounts = @"SOFTWARE\Microsoft\Provisioning\OMADM\Accounts";

        private readonly ServiceProvider services = new ServiceCollection().AddLogging().AddWin32UtilitiesCore().BuildServiceProvider();
        private readonly RegistryKey hklm = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
        private readonly bool accountsExisted;

        public DmEnrollmentHandlerTests()
        {
            using (var accounts = hklm.OpenSubKey(Accounts))
            {
                accountsExisted = accounts != null;
            }
        }

        private IDmEnrollmentHandler Handler => services.GetRequiredService<IDmEnrollmentHandler>();

        public void Dispose()
        {
            if (!accountsExisted)
            {
                hklm.DeleteSubKeyTree(Accounts, false);
            }

            hklm.Dispose();
            services.Dispose();
        }

        [Fact]
        public void DeleteEnrollmentRegistryKeys_RemovesAResidualEnrollmentWithItsSubkeys()
        {
            var guid = "{" + Guid.NewGuid().ToString().ToUpperInvariant() + "}";
            using (var addrInfo = hklm.CreateSubKey($@"{Accounts}\{guid}\Protected\AddrInfo"))
            {
                addrInfo.SetValue("Addr", "https://uem.test/DeviceServices/Discovery.aws");
            }

            Handler.DeleteEnrollmentRegistryKeys();

            using (var accounts = hklm.OpenSubKey(Accounts))
            {
                Assert.Empty(accounts.GetSubKeyNames());
            }
        }

        [Fact]
        public void GetOTA_WithNoEnrollmentLeftUnderTheAccountsKey_IsEmpty()
        {
            hklm.DeleteSubKeyTree(Accounts, false);
            hklm.CreateSubKey(Accounts).Dispose();

            Assert.Equal(string.Empty, Handler.GetOTA("762F8E81-6E44-434B-BE0F-E9E39E5149A9::9V{Hjxipwq{uW8Hwigm"));
        }
    }
}
