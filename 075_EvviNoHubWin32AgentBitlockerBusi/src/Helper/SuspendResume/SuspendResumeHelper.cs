/*
 * Compares the BitLocker pending reboot count stored in agent settings with the count the system
 * volume reports now. The stored value is deleted when no reboots remain and lowered when fewer
 * remain, and either change marks a sample as due. The returned tuple also tells the caller
 * whether to resume.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using VELVEREN.Win32.AgentHandler.Interrogator.Bitlocker;
using Core.Model;
using Core.Provider;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.Device.Management.Models;

namespace EvviNo.Hub.Win32Agent.Bitlocker.Business.Helper.SuspendResume
{
    public class SuspendResumeHelper : ISuspendResumeHelper
    {
        private readonly ILogger<SuspendResumeHelper> logger;

        public SuspendResumeHelper(IAgentSettingsProvider agentSettingsProvider,
            IDriveManagementObjectHelper driveManagementObjectHelper,
            IDriveDetailsProvider driveDetailsProvider,
            ILogger<SuspendResumeHelper> logger)
        {
            this.AgentSettingsProvider = agentSettingsProvider;
            this.DriveManagementObjectHelper = driveManagementObjectHelper;
            this.DriveDetailsProvider = driveDetailsProvider;
            this.logger = logger;
        }

        private IDriveManagementObjectHelper DriveManagementObjectHelper { get; }

        private IAgentSettingsProvider AgentSettingsProvider { get; }

        private IDriveDetailsProvider DriveDetailsProvider { get; }

        /// <summary>
        /// shouldResume is true only when no reboots remain and the saved count has been deleted.
        /// enableEncryption (whether a sample is due) is true when the stored count was deleted or lowered.
        /// </summary>
        public async Task<(bool shouldResume, bool enableEncryption)> VerifyBitlockerPendingRebootCountAsync()
        {
            // Stays false unless the stored count is deleted or lowered. It is set before those
            // writes, so a failed write still returns it as true, with shouldResume false.
            bool sendSample = false;

            try
            {
                var pendingReboot = await this.AgentSettingsProvider.GetSettingsAsync("BitLockerPendingRebootCount");
                // A missing or non-numeric setting skips all the checks and returns (false,
                // false).
                if (pendingReboot is not null && int.TryParse(pendingReboot.Value, out var savedPendingReboots))
                {
                    // The system volume is the one whose drive letter appears in the system
                    // directory path, for example "C:" within "C:\Windows\system32".
                    var mangementObject = this.DriveDetailsProvider.GetEncryptableVolumes().FirstOrDefault(x => Environment.SystemDirectory.Contains(x.DriveLetter));

                    var actualRebootsRemainingCount = this.DriveManagementObjectHelper.GetRebootRemainingCount(mangementObject);

                    if (actualRebootsRemainingCount == 0)
                    {
                        sendSample = true;

                        await this.AgentSettingsProvider.DeleteAgentSettingAsync("BitLockerPendingRebootCount");

                        return (true, sendSample);
                    }

                    // Example: stored 3 and actual 1 saves "1" and returns (false, true). Stored 1
                    // and actual 2 leaves the setting as it is and returns (false, false). Actual
                    // 0 deletes the setting and returns (true, true) for any parsed stored value.
                    if (savedPendingReboots > actualRebootsRemainingCount)
                    {
                        sendSample = true;
                        this.logger.LogDebug("Updating pending reboot count in AgentSettings.");

                        await this.AgentSettingsProvider.SaveAgentSettingAsync(
                            new AgentSettingModel
                            {
                                Key = "BitLockerPendingRebootCount",
                                Value = actualRebootsRemainingCount.ToString()
                            });
                    }
                }
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Error occurred while verifying the pending BitLocker reboot count");
            }

            return (false, sendSample);
        }
    }
}
