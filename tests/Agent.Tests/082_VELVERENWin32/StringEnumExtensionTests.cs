using LanvaRen.UEM.SamplesDataModel.BitLocker;
using VELVEREN.Win32.Utilities.Extensions;
using Xunit;

namespace Agent.Tests.Win32Utilities
{
    public class StringEnumExtensionTests
    {
        [Fact]
        public void RemoveRecoveryKey_DropsTheKeyAndLeavesTheOtherValuesAsTheyAre()
        {
            var protector = new KeyProtector { KeyProtectorId = "{9F1A2B3C-4D5E-4F60-8A9B-C0D1E2F3A4B5}", RecoveryKey = "111111-222222-333333-444444-555555-666666-777777-888888" };

            Assert.Equal("{\"keyProtectorId\":\"{9F1A2B3C-4D5E-4F60-8A9B-C0D1E2F3A4B5}\"}", protector.ToString().RemoveRecoveryKey());
        }
    }
}
