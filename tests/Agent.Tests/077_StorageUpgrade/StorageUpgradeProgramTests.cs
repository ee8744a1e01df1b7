using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Agent.Tests.StorageUpgradeProgram
{
    public class StorageUpgradeProgramTests
    {
        /// <summary>
        /// The program started as users start it, beside no legacy data folder, has nothing to move and ends with 0.
        /// </summary>
        [Fact]
        public void WithoutLegacyDataTheProgramEndsSuccessfully()
        {
            var program = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "StorageUpgrade.exe");
            Assert.False(Directory.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data")));
            var startInfo = new ProcessStartInfo("mono", "\"" + program + "\"") { UseShellExecute = false };
            startInfo.EnvironmentVariables["MONO_IOMAP"] = "all";

            using (var process = Process.Start(startInfo))
            {
                Assert.True(process.WaitForExit(120000));
                Assert.Equal(0, process.ExitCode);
            }
        }
    }
}
