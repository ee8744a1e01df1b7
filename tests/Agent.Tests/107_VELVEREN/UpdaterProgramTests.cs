using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Threading.Tasks;
using EvviNo.Hub.Common;
using EvviNo.Hub.UpdateManager;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.Win32;
using Newtonsoft.Json;
using VELVEREN.Win32.Utilities.RegistryManager;
using VELVEREN.WinPC.Updater;
using Xunit;

namespace Agent.Tests.Updater
{
    /// <summary>
    /// Runs the updater's Main as the agent's installer does, against an install directory that
    /// HKLM\SOFTWARE\LANVAREN\INSTALLDIR points at (Mono's registry under Linux).
    /// </summary>
    public class UpdaterProgramTests : IDisposable
    {
        private const string AgentKey = @"SOFTWARE\LANVAREN";
        private const string UpdatesKey = @"SOFTWARE\LANVAREN\Updates";
        private readonly string installDir = Path.Combine(Path.GetTempPath(), "updater-" + Guid.NewGuid().ToString("N"));
        private readonly RegistryKey hklm = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
        private readonly object savedInstallDir;

        public UpdaterProgramTests()
        {
            Directory.CreateDirectory(Path.Combine(installDir, "AgentUI"));
            using (var key = hklm.CreateSubKey(AgentKey))
            {
                savedInstallDir = key.GetValue("INSTALLDIR");
                key.SetValue("INSTALLDIR", installDir);
            }

            hklm.DeleteSubKeyTree(UpdatesKey, false);
        }

        public void Dispose()
        {
            using (var key = hklm.CreateSubKey(AgentKey))
            {
                if (savedInstallDir == null)
                {
                    key.DeleteValue("INSTALLDIR", false);
                }
                else
                {
                    key.SetValue("INSTALLDIR", savedInstallDir);
                }
            }

            hklm.DeleteSubKeyTree(UpdatesKey, false);
            hklm.Dispose();
            Directory.Delete(installDir, true);
        }

        /// <summary>
        /// The entry point the compiler writes for an async Main returns the exit code itself.
        /// </summary>
        private static int RunMain(params string[] args)
        {
            var result = typeof(IUpdateWindowsAgent).Assembly.EntryPoint.Invoke(null, new object[] { args });
            return result is Task<int> task ? task.GetAwaiter().GetResult() : (int)result;
        }

        private string AgentFile(string name, string content)
        {
            var path = Path.Combine(installDir, "AgentUI", name);
            File.WriteAllText(path, content);
            return path;
        }

        private static string Sha256(string path)
        {
            using (var sha = SHA256.Create())
            {
                return BitConverter.ToString(sha.ComputeHash(File.ReadAllBytes(path))).Replace("-", string.Empty);
            }
        }

        [Fact]
        public void Verify_ReturnsTheNumberOfFilesThatDifferFromTheManifest()
        {
            var same = AgentFile("a.dll", "one");
            var changed = AgentFile("b.dll", "two");
            var manifest = new Dictionary<string, ManifestFileProps>
            {
                ["a.dll"] = new ManifestFileProps { Hash = Sha256(same), Timestamp = "2020-01-01 00:00:00Z" },
                ["b.dll"] = new ManifestFileProps { Hash = Sha256(same) },
            };
            AgentFile("Agent.Manifest.json", JsonConvert.SerializeObject(manifest));

            Assert.Equal(1, RunMain("verify"));

            // Without a manifest the installation can't be validated.
            File.Delete(Path.Combine(installDir, "AgentUI", "Agent.Manifest.json"));
            Assert.Equal(-1, RunMain("verify"));
        }

        [Fact]
        public void MsiPath_StagesThePackage_AndAnUnsignedOneIsRefusedInTheUpdateContext()
        {
            var package = Path.Combine(installDir, "new.msi");
            File.WriteAllText(package, "not a signed installer");

            Assert.Equal(0, RunMain("msipath", package));

            var staged = Path.Combine(installDir, "AgentUI", "Update", "LanvarenAgent.msi");
            Assert.Equal("not a signed installer", File.ReadAllText(staged));
            var context = new UpdateContextProvider(new RegistryManager(), new DateTimeProvider(), NullLogger<UpdateContextProvider>.Instance).Load();
            Assert.Equal(
                (UpdateState.Executing, UpdateStatus.Failed, UpdateError.InvalidSignature),
                (context.State, context.StateStatus, context.ErrorType));
        }

        [Fact]
        public void UpdateContext_SavedAndCleared_KeepsTheDownloadScheduleAndALastCopy()
        {
            var provider = new UpdateContextProvider(new RegistryManager(), new DateTimeProvider(), NullLogger<UpdateContextProvider>.Instance);
            var next = new DateTimeOffset(2030, 1, 2, 3, 4, 5, TimeSpan.Zero);
            provider.Save(new UpdateContext
            {
                UpdateVersion = "24.1.0",
                UpdateAttempts = 2,
                State = UpdateState.Staging,
                StateStatus = UpdateStatus.Retrying,
                OverallStatus = UpdateStatus.Started,
                NextDownloadAttempt = next,
            });

            var loaded = provider.Load();
            Assert.Equal(("24.1.0", 2, UpdateState.Staging, UpdateStatus.Retrying, UpdateStatus.Started, next), (loaded.UpdateVersion, loaded.UpdateAttempts, loaded.State, loaded.StateStatus, loaded.OverallStatus, loaded.NextDownloadAttempt));
            Assert.False(loaded.Done);

            provider.ClearContext(updateLastContext: true);

            var cleared = provider.Load();
            Assert.Equal((null, 0, UpdateState.None, next), (cleared.UpdateVersion, cleared.UpdateAttempts, cleared.State, cleared.NextDownloadAttempt));
            Assert.Equal(("24.1.0", UpdateState.Staging), (provider.LoadLast().UpdateVersion, provider.LoadLast().State));
        }
    }
}
