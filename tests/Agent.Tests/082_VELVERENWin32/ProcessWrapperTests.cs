using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using Agent.Tests.DorriVel;
using Microsoft.Extensions.Logging.Abstractions;
using VELVEREN.Win32.Agent.Entity.Process;
using VELVEREN.Win32.Utilities.ProcessStartHelper;
using VELVEREN.Win32.Utilities.Wrapper.Implementation;
using Xunit;

namespace Agent.Tests.Win32Utilities
{
    /// <summary>
    /// The process wrapper's start, wait and kill, with real processes (taskkill, not here, is a stand-in).
    /// </summary>
    public class ProcessWrapperTests
    {
        private static ProcessWrapper Create() => new ProcessWrapper(new AwProcess(), NullLogger<ProcessWrapper>.Instance);

        private static ProcessStartInfo Shell(string script) => new ProcessStartInfo("/bin/sh", "-c \"" + script + "\"")
        {
            UseShellExecute = false,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
        };

        [Fact]
        public void StartProcess_OutputLargerThanThePipe_IsReadWhileWaiting()
        {
            var result = Create().StartProcess(new ProcessStartInformation { ProcessStartInfo = Shell("seq 1 100000; exit 3"), WaitforExitTimeOut = 10000 });

            Assert.Equal(3, result.ExitCode);
            Assert.EndsWith("100000", result.StandardOutput.TrimEnd());
        }

        [Fact]
        public async Task StartProcessAsync_WithoutTimeout_LeavesTheProcessRunning()
        {
            var marker = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            try
            {
                var info = new ProcessStartInformation { ProcessStartInfo = Shell("sleep 1; touch " + marker), KillEntireProcessTreeOnTimeout = false };
                info.ProcessStartInfo.RedirectStandardOutput = info.ProcessStartInfo.RedirectStandardError = false;

                await Create().StartProcessAsync(info);
                await Task.Delay(4000);

                Assert.True(File.Exists(marker));
            }
            finally
            {
                File.Delete(marker);
            }
        }

        [Fact]
        public async Task KillAsync_EntireTree_NamesOnlyThatProcessToTaskkill()
        {
            ProcessStartInfo taskkill = null;
            var tool = StandIn<IAwProcess>.Of((name, args) =>
            {
                taskkill = (ProcessStartInfo)args[0];
                return false;
            });
            using (var target = Process.Start("sleep", "30"))
            {
                try
                {
                    await new ProcessWrapper(tool, NullLogger<ProcessWrapper>.Instance).KillAsync(target, true);
                }
                finally
                {
                    target.Kill();
                }

                Assert.Equal("/F /T /PID " + target.Id, taskkill.Arguments);
            }
        }
    }
}
