using System;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Text;
using System.Threading.Tasks;
using CertificateWinForm;
using Microsoft.Win32;
using VELVEREN.Win32.Utilities.DI;
using Xunit;

namespace Agent.Tests.CertificateWinForm
{
    /// <summary>
    /// Runs the program's Main with the arguments the agent passes, in Mono's registry. WinForms needs an
    /// X display: without one, a private Xvfb is started, which ends with the test process.
    /// </summary>
    public class CertificateWinFormProgramTests : IDisposable
    {
        private const string PasscodeKey = @"SOFTWARE\LANVAREN\Passcode";
        private const string DesktopKey = @"Software\Policies\Microsoft\Windows\Control Panel\Desktop";
        private const string ProfilesKey = @"Software\Microsoft\Windows NT\CurrentVersion\Windows Messaging Subsystem\Profiles";

        private readonly RegistryKey hkcu = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry64);
        private readonly IServiceProvider savedProvider = ServiceProviderHandle.ServiceProvider;

        public CertificateWinFormProgramTests()
        {
            if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("DISPLAY")))
            {
                var xvfb = Process.Start(new ProcessStartInfo("Xvfb", "-displayfd 1 -nolisten tcp -terminate") { UseShellExecute = false, RedirectStandardOutput = true });
                Environment.SetEnvironmentVariable("DISPLAY", ":" + xvfb.StandardOutput.ReadLine());
            }

            hkcu.DeleteSubKeyTree(PasscodeKey, false);
            hkcu.DeleteSubKeyTree(DesktopKey, false);
            hkcu.DeleteSubKeyTree(ProfilesKey, false);
        }

        public void Dispose()
        {
            hkcu.DeleteSubKeyTree(PasscodeKey, false);
            hkcu.DeleteSubKeyTree(DesktopKey, false);
            hkcu.DeleteSubKeyTree(ProfilesKey, false);
            hkcu.Dispose();
            ServiceProviderHandle.ServiceProvider = savedProvider;
        }

        private static void RunMain(params string[] args)
        {
            typeof(Form1).Assembly.EntryPoint.Invoke(null, new object[] { args });
        }

        private object Value(string key, string name)
        {
            using (var k = hkcu.OpenSubKey(key))
            {
                return k?.GetValue(name);
            }
        }

        private static string[] ReadPipe(string pipeName, params string[] args)
        {
            var reader = Task.Run(() =>
            {
                using (var client = new NamedPipeClientStream(".", pipeName, PipeDirection.In))
                {
                    client.Connect(30000);
                    using (var sr = new StreamReader(client))
                    {
                        return sr.ReadToEnd().Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
                    }
                }
            });
            RunMain(args);
            return reader.Result;
        }

        [Fact]
        public void UpdatePasscodeRegistry_StoresTheProfileGroup_AndDeleteRemovesIt()
        {
            RunMain("UpdatePasscodeRegistry", "group-17");
            Assert.Equal("group-17", Value(PasscodeKey, "PasscodeProfile"));

            RunMain("DeletePasscodeRegistry");
            Assert.Null(hkcu.OpenSubKey(PasscodeKey));
        }

        [Fact]
        public void PasscodeProfileStatus_AnswersOnTheNamedPipe_WhetherAProfileIsStored()
        {
            var pipe = "cwf-" + Guid.NewGuid().ToString("N");
            Assert.Equal(new[] { "False", "-1" }, ReadPipe(pipe, "PasscodeProfileStatus", pipe));

            using (var key = hkcu.CreateSubKey(PasscodeKey))
            {
                key.SetValue("PasscodeProfile", "group-5");
            }

            Assert.Equal(new[] { "True", "group-5" }, ReadPipe(pipe, "PasscodeProfileStatus", pipe));
        }

        [Fact]
        public void UpdateScreenLockout_SetsASecureScreenSaverTimeout_AndDeleteScreenLockoutRemovesIt()
        {
            RunMain("UpdateScreenLockout", "600");
            Assert.Equal((1, "600"), ((int)Value(DesktopKey, "ScreenSaverIsSecure"), (string)Value(DesktopKey, "ScreenSaveTimeOut")));

            RunMain("DeleteScreenLockout");
            Assert.Equal((null, null), (Value(DesktopKey, "ScreenSaverIsSecure"), Value(DesktopKey, "ScreenSaveTimeOut")));
        }

        [Fact]
        public void UninstallPasscodeProfile_RemovesTheProfileAndTheScreenLockout()
        {
            RunMain("UpdatePasscodeRegistry", "group-9");
            RunMain("UpdateScreenLockout", "300");

            RunMain("UninstallPasscodeProfile");

            Assert.Null(hkcu.OpenSubKey(PasscodeKey));
            Assert.Null(Value(DesktopKey, "ScreenSaveTimeOut"));
        }

        [Fact]
        public void UpdatePasscodeHint_WritesTheHintAsUnicodeUnderTheUsersSamKey()
        {
            var sid = "S-1-5-21-" + Environment.TickCount;
            var hklm = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
            var samExisted = hklm.OpenSubKey("SAM") != null;
            try
            {
                RunMain("UpdatePasscodeHint", "my hint", sid);

                using (var key = hklm.OpenSubKey(@"SAM\SAM\Domains\Account\Users\" + sid))
                {
                    Assert.Equal(Encoding.Unicode.GetBytes("my hint"), (byte[])key.GetValue("UserPasswordHint"));
                }
            }
            finally
            {
                hklm.DeleteSubKeyTree(samExisted ? @"SAM\SAM\Domains\Account\Users\" + sid : "SAM", false);
                hklm.Dispose();
            }
        }

        [Theory]
        [InlineData("UpdateScreenLockout")]
        [InlineData("UpdatePasscodeRegistry")]
        [InlineData("UpdatePasscodeHint hint")]
        public void ACommandWithoutItsValues_EndsTheProgram(string arguments)
        {
            // Xvfb ends with its last client: this process stays one while the program runs.
            Assert.NotNull(System.Windows.Forms.Screen.PrimaryScreen);
            var startInfo = new ProcessStartInfo("mono", "\"" + new Uri(typeof(Form1).Assembly.CodeBase).LocalPath + "\" " + arguments) { UseShellExecute = false };
            using (var process = Process.Start(startInfo))
            {
                var ended = process.WaitForExit(60000);
                if (!ended)
                {
                    process.Kill();
                }

                Assert.True(ended);
                Assert.Equal(0, process.ExitCode);
            }
        }

        [Fact]
        public void RemoveOutlook_DeletesOnlyTheDefaultServerProfile()
        {
            hkcu.CreateSubKey(ProfilesKey + @"\DefaultServer\9375CFF0413111d3B88A00104B2A6676").Dispose();
            hkcu.CreateSubKey(ProfilesKey + @"\Personal").Dispose();

            RunMain("RemoveOutlook");

            Assert.Null(hkcu.OpenSubKey(ProfilesKey + @"\DefaultServer"));
            Assert.NotNull(hkcu.OpenSubKey(ProfilesKey + @"\Personal"));
        }
    }
}
