using System.Threading.Tasks;
using Core.Model.Dem;
using VELVEREN.Win32.Agent.Entity.Dem;
using VELVEREN.Win32.Agent.Entity.Process;
using VELVEREN.Win32.TaskScheduler.ExternalApps.Apps.Dem;
using Xunit;

namespace Agent.Tests.TaskSchedulerEngine
{
    public class DemInstallerTests
    {
        [Fact]
        public async Task AnInstallThatAsksForARestart_IsPublishedAsSucceeded_AndPromptsTheRestart()
        {
            DemOperationResult<DemInstallStatus> published = null;
            var restartPrompts = 0;
            var installer = EnrolledStart.Build<DemInstaller>((name, args) =>
            {
                switch (name)
                {
                    case "GetFeatureKeyValue":
                        return true;
                    case "GetAllProfilesAsync":
                        return new[] { new DemPrivilegeElevationProfileEntity() };
                    case "GetBundledDemInstallerFilePath":
                        return "dem.msi";
                    case "GetMsiProductVersion":
                        return "1.0.0";
                    case "GetSystemDirectoryPath":
                        return "System32";
                    case "StartProcessAsync":
                        // msiexec's ERROR_SUCCESS_REBOOT_REQUIRED
                        return new ProcessResult { ExitCode = 3010 };
                    case "ShowRebootToastAsync":
                        restartPrompts++;
                        return null;
                    case "PublishDemInstallAsync":
                        published = (DemOperationResult<DemInstallStatus>)args[0];
                        return null;
                    default:
                        return null;
                }
            });

            await installer.InstallAsync();

            Assert.Equal(DemResult.Success, published.Status);
            Assert.Equal(1, restartPrompts);
        }
    }
}
