/*
 * Resets the BIOS password from a command whose XML payload carries the submitted and the applied
 * password. The BIOS change is attempted first. Only when it succeeds is the submitted password
 * written to the BiosPassword setting of the first bios profile group in the local store, and then
 * passed to the DCU installer when one is present. Unsupported OS versions, rejected passwords and
 * any exception each yield FAILED, the last two with a Logs message.
 */
using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.Agent.Entity.ProvisionJob;
using VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions;
using VELVEREN.Win32.NortaRia.Profiles.WinRT.Handlers.Bios;
using VELVEREN.Win32.NortaRia.Profiles.WinRT.Handlers.OemUpdate;
using VELVEREN.Win32.Utilities.GenericHelper;
using Core.Business;
using Core.Model;
using Microsoft.Extensions.Logging;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace VELVEREN.Win32.NortaRia.CommandHandlers
{
    public class BiosPasswordResetCommandHandler : ICommandHandler
    {
        /// <summary>
        /// Name of the profile-group setting that is updated with the submitted password; it is
        /// matched with a case-sensitive ordinal comparison.
        /// </summary>
        private const string BiosPassword = "BiosPassword";

        private readonly ISystemHelper systemHelper;
        private readonly IDcuCmdInstaller dcuCmdInstaller;
        private readonly IBiosPassword biosPassword;
        private readonly IProfileGroupBusiness profileGroup;
        private readonly IProfileGroupSettingBusiness profileGroupSettingBusiness;
        private readonly ILogger<BiosPasswordResetCommandHandler> logger;

        public BiosPasswordResetCommandHandler(IBiosPassword biosPassword,
                                               IProfileGroupBusiness profileGroup,
                                               IProfileGroupSettingBusiness profileGroupSettingBusiness,
                                               ISystemHelper systemHelper,
                                               IDcuCmdInstaller dcuCmdInstaller,
                                               ILogger<BiosPasswordResetCommandHandler> logger)
        {
            this.biosPassword = biosPassword;
            this.profileGroup = profileGroup;
            this.profileGroupSettingBusiness = profileGroupSettingBusiness;
            this.systemHelper = systemHelper;
            this.dcuCmdInstaller = dcuCmdInstaller;
            this.logger = logger;
        }

        public async Task<ExecutionResult> ProcessCommandAsync(ProcessCommandEntity commandDetails)
        {
            // OS major versions below 10 are refused before the payload is parsed.
            if (systemHelper.GetOsVersionMajor() < 10)
            {
                logger.LogError("UnSupported Command. Command Type : {CommandType}", commandDetails.CommandType);
                return new ExecutionResult { ExecutionStatus = ExecutionStatus.FAILED };
            }

            try
            {
                var xmlDoc = XDocument.Parse(commandDetails.CommandPayload);

                var submittedPwd = GetCommandParameterValue(xmlDoc, "submittedBiosPassword");
                var appliedPwd = GetCommandParameterValue(xmlDoc, "appliedBiosPassword");

                // This result decides the outcome: anything other than SUCCEEDED skips both local
                // updates and leads to the rejection message below.
                var executionResult = await biosPassword.SetBiosPasswordAsync(submittedPwd, appliedPwd).ConfigureAwait(false);
                if (executionResult.ExecutionStatus == ExecutionStatus.SUCCEEDED)
                {
                    var profileGroupModels = await profileGroup.SelectProfileGroupsByTypeAsync("com.lanvaren.winrt.bios").ConfigureAwait(false);
                    // Only the first group of that type is used; when there is no group, the id is
                    // null and is still passed to the settings lookup.
                    var profileGroupId = profileGroupModels?.FirstOrDefault()?.Id;
                    var profileGroupSettingModels = await profileGroupSettingBusiness.SelectAllProfileGroupSettingsAsync(profileGroupId).ConfigureAwait(false);
                    var biosSetting = profileGroupSettingModels?.FirstOrDefault(setting => string.Equals(setting.Name, BiosPassword));
                    if (biosSetting == null)
                    {
                        logger.LogWarning("BiosPassword setting is not found in local DB");
                    }
                    else
                    {
                        biosSetting.Value = submittedPwd;
                        // An exception here or in the DCU update lands in the catch and reports
                        // FAILED, even though the BIOS password has already been changed.
                        await profileGroupSettingBusiness.SaveProfileGroupSettingsBusinessAsync(biosSetting).ConfigureAwait(false);
                    }

                    if (dcuCmdInstaller != null)
                    {
                        // The DCU result is only logged; it does not change the SUCCEEDED result
                        // returned below.
                        var resultDcu = await dcuCmdInstaller.SetBiosPasswordAsync(submittedPwd).ConfigureAwait(false);
                        logger.LogInformation("Update of BIOS password to DCU is {ExecutionStatus}", resultDcu.ExecutionStatus);
                    }

                    return new ExecutionResult { ExecutionStatus = ExecutionStatus.SUCCEEDED };
                }
                var error = "Unable to process reset BIOS password. Passwords provided in the command were rejected";
                logger.LogError("{Error}", error);
                return new ExecutionResult { ExecutionStatus = ExecutionStatus.FAILED, Logs = error };
            }
            catch (Exception e)
            {
                var logs = "Unable to process BIOS password reset command";
                logger.LogError(e, logs);
                return new ExecutionResult { ExecutionStatus = ExecutionStatus.FAILED, Logs = logs };
            }
        }

        private string GetCommandParameterValue(XDocument xmlDoc, string name)
        {
            return xmlDoc.Root.Element("parms").Element(name).Attribute("value").Value;
        }
    }
}
