using System.Threading.Tasks;
using Agent.Tests.DorriVel;
using EvviNo.Hub.Common;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.Win32;
using VELVEREN.Win32.Utilities;
using VELVEREN.Win32.Utilities.GenericHelper;
using Xunit;

namespace Agent.Tests.Win32Utilities
{
    /// <summary>
    /// The IPC helper's requests to the user's process (the tray), with no tray running and no user signed on.
    /// </summary>
    public class IpcHelperTests
    {
        [Fact]
        public async Task UpdateRegistryKeyForHkcu_WhenTheUsersProcessCannotStart_ReportsFailure()
        {
            var ipcHelper = new IpcHelper(StandIn<IProcessHelper>.Of((name, args) => null), StandIn<IIpcHelperLite>.Of((name, args) => null), NullLogger<IpcHelper>.Instance)
            {
                // IsLoggedOn answers false: no user session to start the tray in.
                Helper = StandIn<IHelper>.Of((name, args) => null),
            };

            Assert.False(await ipcHelper.UpdateRegistryKeyForHkcuAsync(@"Software\LanvaRen\Tests", "Value", "1", RegistryValueKind.String));
        }
    }
}
