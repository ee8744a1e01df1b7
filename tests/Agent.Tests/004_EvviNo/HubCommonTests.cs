using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using EvviNo.Hub.Common;
using EvviNo.Hub.Common.Enums;
using EvviNo.Hub.Common.Extensions;
using Microsoft.Extensions.Logging;
using VELVEREN.Win32.Agent.Entity.Ipc;
using Xunit;

namespace Agent.Tests.HubCommon
{
    public class IpcTypesTests
    {
        // Handlers are registered under IpcTypes.X.ToString() and looked up with the received
        // value's ToString(), so a sender's name must carry the receiver's value.
        [Fact]
        public void SenderNamesReachTheHandlersRegisteredUnderTheReceiverNames()
        {
            Assert.Equal(IpcTypes.FetchUserInfo.ToString(), IpcTypes.UpnDetails.ToString());
            Assert.Equal(IpcTypes.ValidateUser, IpcTypes.ValidateAADUser);
            Assert.Equal(IpcTypes.RunPowershellOperation, IpcTypes.ExecutePowerShellAsUser);
            Assert.Equal(IpcTypes.SyncSensors, IpcTypes.TriggerSensorSync);
            Assert.Equal(IpcTypes.StopService, IpcTypes.LocalSystemRequest);
            Assert.Equal(IpcTypes.ServiceCommandReceivedV2, IpcTypes.BitlockerSubscribe);
            Assert.NotEqual(IpcTypes.UpdateAgentSettings, IpcTypes.AgentSettingsChanged);
        }

        [Fact]
        public void CombinedTypesStandForOneTypeAndOldWireNumbersStay()
        {
            Assert.Equal(IpcTypes.FetchUserOperation, IpcTypes.BackendService | IpcTypes.SystemContext | IpcTypes.PublishedApi | IpcTypes.TrayAgent);
            Assert.Equal(IpcTypes.ServiceCommandReceivedV2, IpcTypes.IpcTypesRequestResponse | IpcTypes.IpcTypesExecuteCommand);
            Assert.Equal(IpcTypes.EnrollmentRetry, IpcTypes.IpcTypesRequestResponse | IpcTypes.IpcTypesLaunchIntelligentHubUi);
            Assert.Equal(IpcTypes.CreateToast, IpcTypes.SetUsernameInNotification | IpcTypes.Toast);
            Assert.Equal(IpcTypes.BaselineSync, IpcTypes.DelegateBaselineToSystemProcess | IpcTypes.BaselineSyncRepeat | IpcTypes.ContinueOnError);

            Assert.Equal(-1, (int)IpcTypes.None);
            Assert.Equal(21, (int)IpcTypes.UserData);
            Assert.Equal(56, (int)IpcTypes.LockDevice);
            Assert.Equal(67, (int)IpcTypes.BaselineSync);
        }
    }

    public class LogProcessorStatusCodeTests
    {
        // The log processors map the HTTP status by its name; unknown names become NONE.
        [Fact]
        public void HttpStatusNamesMapOntoStatusCodes()
        {
            Assert.True(Enum.TryParse(HttpStatusCode.PreconditionFailed.ToString(), out LogProcessorStatusCode code));
            Assert.Equal(412, (int)code);
            Assert.True(Enum.TryParse(HttpStatusCode.Unauthorized.ToString(), out code));
            Assert.Equal(LogProcessorStatusCode.Unauthorized, code);
            Assert.False(Enum.TryParse(HttpStatusCode.OK.ToString(), out code));
        }

        // The agent sends these codes to the user process, which picks its toast text by them.
        [Fact]
        public void AgentCodesMatchTheNotificationKeys()
        {
            Assert.Equal(LogProcessorStatusCode.LogUploadMaxSize, LogProcessorStatusCode.ZipFileTooBig);
            Assert.Equal(LogProcessorStatusCode.LogUploadMaxSize, LogProcessorStatusCode.CLIENT_ERROR);
            Assert.Equal(LogProcessorStatusCode.LogUploadStarted, LogProcessorStatusCode.PREPARING_LOGS);
            Assert.Equal(LogProcessorStatusCode.SuccessCode, LogProcessorStatusCode.LOG_PUSH_SUCCESS);
            Assert.Equal(LogProcessorStatusCode.FailedCode, LogProcessorStatusCode.UNDEFINED);
            Assert.NotEqual(LogProcessorStatusCode.FailedCode, LogProcessorStatusCode.NONE);
        }
    }

    public class CommonExtensionsTests
    {
        [Fact]
        public void SettingTextConvertsByItsRules()
        {
            Assert.True("Yes".TryConvert(out bool on) && on);
            Assert.True("no".TryConvert(out bool off) && !off);
            Assert.False("maybe".TryConvert(out bool _));
            Assert.True("42".TryConvert(out int number) && number == 42);
            Assert.False("x42".TryConvert(out int _));

            Assert.Equal(IpcTypes.LaunchProcess, "processlaunch".ToEnum<IpcTypes>());
            Assert.Equal(IpcTypes.InstallProfile, "999".ToEnum<IpcTypes>());
            Assert.Equal(IpcTypes.None, "999".ToEnum(IpcTypes.None));
        }

        [Fact]
        public async Task WaitForExitAsyncTellsExitFromTimeout()
        {
            using (var quick = Process.Start(new ProcessStartInfo("sh", "-c \"exit 0\"") { UseShellExecute = false }))
            {
                Assert.True(await quick.WaitForExitAsync(10000));
            }

            using (var slow = Process.Start(new ProcessStartInfo("sleep", "30") { UseShellExecute = false }))
            {
                try
                {
                    Assert.False(await slow.WaitForExitAsync(200));
                }
                finally
                {
                    slow.Kill();
                }
            }
        }
    }

    public class CommonFileLoggerTests
    {
        [Fact]
        public void EachCallAppendsOneLine()
        {
            var folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            var logger = new CommonFileLogger("agent.log", folder);

            logger.Log(LogLevel.Information, "first");
            logger.Log(LogLevel.Warning, "second");

            var lines = File.ReadAllLines(Path.Combine(folder, "agent.log"));
            Assert.Equal(2, lines.Length);
            Assert.EndsWith("first", lines[0]);
            Assert.Contains("Warning", lines[1]);
            Directory.Delete(folder, true);
        }
    }
}
