using System;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.Win32;
using VELVEREN.Win32.Utilities.RegistryManager;
using Xunit;

namespace Agent.Tests.Win32Utilities
{
    /// <summary>
    /// The direct registry reader and writer (<see cref="RegistryHelper"/>), against Mono's registry.
    /// </summary>
    public class RegistryHelperTests : IDisposable
    {
        private readonly string testKey = @"SOFTWARE\LANVAREN\Tests-" + Guid.NewGuid().ToString("N");
        private readonly RegistryHelper helper = new RegistryHelper(NullLogger<RegistryHelper>.Instance);

        public void Dispose()
        {
            Registry.LocalMachine.DeleteSubKeyTree(testKey, false);
            Registry.CurrentUser.DeleteSubKeyTree(testKey, false);
        }

        [Fact]
        public void AMultiStringValue_IsReadAsItsLines()
        {
            using (var key = Registry.LocalMachine.CreateSubKey(testKey))
            {
                key.SetValue("Servers", new[] { "one", "two" }, RegistryValueKind.MultiString);
            }

            Assert.Equal("one\ntwo", helper.GetValueFromRegistry(testKey, "Servers"));
        }

        [Fact]
        public void ADWordAboveTheSignedRange_IsWritten()
        {
            Assert.True(helper.UpdateRegistryForCurrentUser(testKey, "Limit", "4294967295", RegistryValueKind.DWord));

            using (var key = Registry.CurrentUser.OpenSubKey(testKey))
            {
                Assert.Equal(RegistryValueKind.DWord, key.GetValueKind("Limit"));
                Assert.Equal(uint.MaxValue, unchecked((uint)(int)key.GetValue("Limit")));
            }
        }
    }
}
