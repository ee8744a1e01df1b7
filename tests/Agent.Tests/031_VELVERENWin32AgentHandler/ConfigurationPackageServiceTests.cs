using System.IO;
using System.Text;
using System.Threading.Tasks;
using Agent.Tests.DorriVel;
using Microsoft.Extensions.Logging.Abstractions;
using VELVEREN.Win32.AgentHandler.Interrogator.Bios;
using VELVEREN.Win32.Utilities.ProcessStartHelper;
using Xunit;

namespace Agent.Tests.AgentHandler
{
    /// <summary>
    /// The BIOS settings file applied through the vendor's configuration tool, whose process is a stand-in.
    /// </summary>
    public class ConfigurationPackageServiceTests
    {
        [Fact]
        public async Task ToolExitingWithAnError_IsNotReportedApplied()
        {
            var tool = StandIn<IAwProcess>.Of((name, args) =>
                name == "get_StandardOutput" || name == "get_StandardError" ? new StreamReader(new MemoryStream(Encoding.UTF8.GetBytes("The setup password is incorrect.")))
                : name == "get_ExitCode" ? 1 : (object)true);

            Assert.False(await new ConfigurationPackageService(tool, NullLogger<ConfigurationPackageService>.Instance).ApplyCctkCommandAsync("wrong", "settings.cctk"));
        }
    }
}
