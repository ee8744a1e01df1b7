using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Agent.Tests.TaskSchedulerEngine;
using EvviNo.WUA.DorriVel.LogsMigration;
using VELVEREN.Win32.Utilities.Wrapper.Implementation;
using Xunit;

namespace Agent.Tests.DorriVel
{
    public class LogsMigrationTests
    {
        [Fact]
        public async Task TheHubLogsMigration_LooksOnceAtAnEnrolledStartWhenAUserIsSignedOn()
        {
            var calls = new List<string>();
            using (var start = new EnrolledStart())
            {
                EnrolledStart.Build<LogsMigrationStartUp>((name, args) =>
                {
                    calls.Add(name);
                    return name == "IsLoggedOn" || name == "GetDataAsync" ? (object)true : null;
                }, start);

                await start.Raise(EnrolledStart.FromTheLaterRound);
            }

            // Whether the logs were migrated already: the migration's first step.
            Assert.Equal(1, calls.Count(c => c == "GetDataAsync"));
        }

        [Fact]
        public async Task TheHubLogsMigration_KeepsLogsOfOneNameFromDifferentFolders()
        {
            // The test's folder stands for the drive of the user's home folder, C:\Users\user1.
            var drive = Path.Combine(Path.GetTempPath(), "logs-" + Guid.NewGuid().ToString("N"));
            var legacy = Path.Combine(drive, "Users", "user1", "AppData", "Local", "EvteTo");
            Directory.CreateDirectory(Path.Combine(legacy, "App"));
            Directory.CreateDirectory(Path.Combine(legacy, "Service"));
            File.WriteAllText(Path.Combine(legacy, "App", "hub.log"), "app");
            File.WriteAllText(Path.Combine(legacy, "Service", "hub.log"), "service");
            try
            {
                using (var start = new EnrolledStart())
                {
                    EnrolledStart.Build<LogsMigrationStartUp>((name, args) =>
                        name == "IsLoggedOn" ? true
                        : name == "GetUserHomeDirectoryAsync" ? drive + @"\Users\user1\"
                        : name == "GetAllUserProfiles" ? new List<string> { "user1" }
                        : (object)null, start, new FileSystemWrapper());

                    await start.Raise(EnrolledStart.FromTheLaterRound);
                }

                var logs = Path.Combine(drive, "Users", "user1", "AppData", "Local", "EvviNo", "IntelligentHub", "Logs");
                Assert.Equal(new[] { "app", "service" }, Directory.GetFiles(logs, "*", SearchOption.AllDirectories).Select(File.ReadAllText).OrderBy(t => t));
            }
            finally
            {
                Directory.Delete(drive, true);
            }
        }
    }
}
