using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using EvviNo.Hub.Win32Agent.HealthMonitoring.Common.ConfigOverride;
using EvviNo.Hub.Win32Agent.HealthMonitoring.Common.FileAction;
using EvviNo.Hub.Win32Agent.HealthMonitoring.Common.RegistryHelper;
using EvviNo.Hub.Win32Agent.HealthMonitoring.Common.Timer;
using EvviNo.Hub.Win32Agent.HealthMonitoring.Common.Wrapper.Implementation;
using EvviNo.Hub.Win32Agent.HealthMonitoring.Common.Wrapper.Interface;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Win32;
using IRegistryManager = VELVEREN.Win32.Utilities.RegistryManager.IRegistryManager;
using RegistryManager = VELVEREN.Win32.Utilities.RegistryManager.RegistryManager;
using ITimer = EvviNo.Hub.Win32Agent.HealthMonitoring.Common.Timer.ITimer;
using IRegistryHelper = EvviNo.Hub.Win32Agent.HealthMonitoring.Common.RegistryHelper.IRegistryHelper;
using RegistryHelper = EvviNo.Hub.Win32Agent.HealthMonitoring.Common.RegistryHelper.RegistryHelper;
using Xunit;

namespace Agent.Tests.HealthMonitoringCommon
{
    /// <summary>
    /// The health monitor's common services, joined as the health monitoring business registers
    /// them, over the real registry (Mono's under Linux) and a temporary folder.
    /// </summary>
    public class HealthMonitoringCommonTests : IDisposable
    {
        private readonly string root = Path.Combine(Path.GetTempPath(), "hm-common-" + Guid.NewGuid().ToString("N"));
        private readonly ServiceProvider services;

        public HealthMonitoringCommonTests()
        {
            Directory.CreateDirectory(root);
            services = new ServiceCollection()
                .AddLogging()
                .AddSingleton<IFileSystemWrapper, FileSystemWrapper>()
                .AddSingleton<IPerformFileActions, FileActions>()
                .AddSingleton<IRegistryManager, RegistryManager>()
                .AddSingleton<IRegistryHelper, RegistryHelper>()
                .AddSingleton<IOverrideConfig, ConfigRegistryOverride>()
                .AddSingleton<IProcessWrapper, ProcessWrapper>()
                .AddTransient<ITimer, TimerOperation>()
                .BuildServiceProvider();
        }

        public void Dispose()
        {
            services.Dispose();
            Directory.Delete(root, true);
        }

        private T Get<T>() => services.GetRequiredService<T>();

        private string Folder(string name, params (string path, string content)[] files)
        {
            var folder = Path.Combine(root, name);
            foreach (var (path, content) in files)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(folder, path)));
                File.WriteAllText(Path.Combine(folder, path), content);
            }

            return folder;
        }

        [Fact]
        public void FileActions_CopiedFolderValidatesByHash_AndAChangedFileDoesNot()
        {
            var source = Folder("Upgrade", ("a.exe", "one"), (@"sub/b.dll", "two"));
            var actions = Get<IPerformFileActions>();

            Assert.True(actions.CopyDirectory(source, Path.Combine(root, "Service")));
            Assert.True(actions.ValidateServiceFileHash(source, Path.Combine(root, "Service")));

            File.WriteAllText(Path.Combine(root, "Service", "sub", "b.dll"), "changed");
            Assert.False(actions.ValidateServiceFileHash(source, Path.Combine(root, "Service")));
            // Two empty folders never validate.
            Assert.False(actions.ValidateServiceFileHash(Folder("e1"), Folder("e2")));
        }

        [Fact]
        public void FileActions_SameNamedFileInASubfolderDoesNotHideAChangedOne()
        {
            var primary = Folder("Maintenance", ("a.dll", "one"), (@"sub/a.dll", "two"));
            var secondary = Folder("Service", ("a.dll", "changed"), (@"sub/a.dll", "two"));

            Assert.False(Get<IPerformFileActions>().ValidateServiceFileHash(primary, secondary));
        }

        [Fact]
        public void FileActions_TryCalculateFileHash_GivesTheSha256OrFailsOnAMissingFile()
        {
            var file = Path.Combine(Folder("h", ("x.txt", "abc")), "x.txt");
            var actions = Get<IPerformFileActions>();

            Assert.Equal((true, "BA7816BF8F01CFEA414140DE5DAE2223B00361A396177A9CB410FF61F20015AD"), actions.TryCalculateFileHash(file));
            Assert.Equal((false, string.Empty), actions.TryCalculateFileHash(Path.Combine(root, "absent.txt")));
        }

        [Fact]
        public void FileActions_DeleteDirectoryContent_EmptiesButKeepsTheFolder()
        {
            var folder = Folder("d", ("a.txt", "a"), (@"s/t/b.txt", "b"));
            File.SetAttributes(Path.Combine(folder, "a.txt"), FileAttributes.ReadOnly);

            Get<IPerformFileActions>().DeleteDirectoryContent(folder);

            Assert.True(Directory.Exists(folder));
            Assert.Empty(Directory.GetFileSystemEntries(folder));
        }

        [Fact]
        public void Registry_EnrollmentGuidProductCodeAndConfigOverride_AreReadFromHklm()
        {
            const string accounts = @"SOFTWARE\Microsoft\Provisioning\OMADM\Accounts";
            const string enrollments = @"SOFTWARE\Microsoft\Enrollments";
            const string uninstall = @"SOFTWARE\HmCommonTests\Uninstall";
            const string overrides = @"SOFTWARE\LANVAREN\ConfigOverride";
            using (var hklm = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
            {
                try
                {
                    var helper = Get<IRegistryHelper>();
                    var config = Get<IOverrideConfig>();
                    Assert.Null(helper.GetHubProductCodeFromRegistry("Hub", uninstall));
                    Assert.Equal(string.Empty, config.GetConfigOverrideValue("HmTestValue"));

                    hklm.CreateSubKey(accounts + @"\{a}").Dispose();
                    hklm.CreateSubKey(accounts + @"\{b}").Dispose();
                    using (var a = hklm.CreateSubKey(enrollments + @"\{a}")) a.SetValue("EnrollmentState", 0);
                    using (var b = hklm.CreateSubKey(enrollments + @"\{b}")) b.SetValue("EnrollmentState", 1);
                    using (var p = hklm.CreateSubKey(uninstall + @"\{p1}")) p.SetValue("DisplayName", "Other");
                    using (var p = hklm.CreateSubKey(uninstall + @"\{p2}")) p.SetValue("DisplayName", "Hub");
                    using (var o = hklm.CreateSubKey(overrides)) o.SetValue("HmTestValue", 42);

                    Assert.Equal("{b}", helper.GetEnrollmentGuidFromRegistry());
                    Assert.Equal("{p2}", helper.GetHubProductCodeFromRegistry("Hub", uninstall));
                    Assert.Equal("42", config.GetConfigOverrideValue("HmTestValue"));
                }
                finally
                {
                    hklm.DeleteSubKeyTree(accounts + @"\{a}", false);
                    hklm.DeleteSubKeyTree(accounts + @"\{b}", false);
                    hklm.DeleteSubKeyTree(enrollments + @"\{a}", false);
                    hklm.DeleteSubKeyTree(enrollments + @"\{b}", false);
                    hklm.DeleteSubKeyTree(@"SOFTWARE\HmCommonTests", false);
                    using (var o = hklm.OpenSubKey(overrides, true)) o?.DeleteValue("HmTestValue", false);
                }
            }
        }

        [Fact]
        public void ProcessWrapper_StartsAndWaitsForTheProcess_OrGivesUpAtTheTimeout()
        {
            var process = Get<IProcessWrapper>();

            Assert.True(process.Start(new ProcessStartInfo("sleep", "5") { UseShellExecute = false }));
            Assert.False(process.WaitForExit(200));

            Assert.True(process.Start(new ProcessStartInfo("echo", "done") { UseShellExecute = false, RedirectStandardOutput = true }));
            Assert.True(process.WaitForExit(10000));
            Assert.Equal(("done", 0), (process.StandardOutput.ReadToEnd().Trim(), process.ExitCode));
        }

        [Fact]
        public void Timer_FiresOnceWithoutAutoReset()
        {
            var timer = Get<ITimer>();
            var fired = 0;
            timer.Elapsed += (s, e) => Interlocked.Increment(ref fired);

            timer.Start(50, autoReset: false);
            Thread.Sleep(400);

            Assert.Equal(1, fired);
        }
    }
}
