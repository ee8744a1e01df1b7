using EvviNo.Hub.Win32Agent.UserProcess.Business.Properties;
using Xunit;

namespace Agent.Tests.UserProcess
{
    /// <summary>
    /// The tray icons the tray program shows (with and without its notification dot), read as its
    /// ProcessIcon reads them.
    /// </summary>
    public class TrayIconResourcesTests
    {
        [Fact]
        public void TrayIcons_AreEmbedded()
        {
            Assert.Equal(32, Resources.LanvaRenEnrollment.Width);
            Assert.Equal(32, Resources.HubDot.Width);
        }
    }
}
