/*
 * Finds out whether a BIOS one-time password has been used on a device whose BIOS profile is
 * managed, and if so asks for a forced reset. The check runs through stored profile groups and
 * their settings, then through TPM availability and usage. If no internet connection is available,
 * it only sets a flag. A later call to ProcessBiosPasswordResetAsync reads that flag and tries the
 * reset again once there is a connection. Both public methods log and swallow every exception, so
 * their tasks never fault.
 */
using System.Linq;
using System.Threading.Tasks;
using VELVEREN.Win32.Unified.Helper;
using VELVEREN.Win32.Utilities.NetworkHelper;
using Core.Business;
using Core.Model;
using Microsoft.Extensions.Logging;
using static System.String;

namespace VELVEREN.Win32.Unified.Profiles
{
    public class BiosPasswordFacade : IBiosPasswordFacade
    {
        private const string BiosProfileType = "com.lanvaren.winrt.bios";
        private const string BiosProfilePasswordSettingType = "BiosPasswordSetting";
        private const string BiosManagedProfileVal = "Managed";

        private readonly IBiosPasswordHelper biosPasswordHelper;
        private readonly INetworkHelper networkHelper;
        private readonly IProfileGroupBusiness profileGroupBuisiness;
        private readonly IProfileGroupSettingBusiness profileGroupSettingBusiness;
        private readonly ILogger<BiosPasswordFacade> logger;

        /// <summary>
        /// This flag is shared between the two public methods. It is set only when a reset is
        /// needed but cannot be sent, and it is cleared just before a retry.
        /// </summary>
        internal bool IsBiosPasswordResetFailed { get; set; }

        public BiosPasswordFacade(
            IBiosPasswordHelper biosPasswordHelper,
            INetworkHelper networkHelper,
            IProfileGroupBusiness profileGroupBusiness,
            IProfileGroupSettingBusiness profileGroupSettingBusiness,
            ILogger<BiosPasswordFacade> logger)
        {
            this.biosPasswordHelper = biosPasswordHelper;
            this.networkHelper = networkHelper;
            profileGroupBuisiness = profileGroupBusiness;
            this.profileGroupSettingBusiness = profileGroupSettingBusiness;
            this.logger = logger;
        }

        public async Task RunBiosOneTimePasswordCheckAsync()
        {
            try
            {
                // Only the first group of the BIOS profile type is read; any further groups are
                // ignored.
                var profileGroups = await profileGroupBuisiness.SelectProfileGroupsByTypeAsync(BiosProfileType)
                    .ConfigureAwait(false);
                if (profileGroups == null || profileGroups.Length == 0)
                {
                    return;
                }

                var profileGroupSettings =
                    await profileGroupSettingBusiness.SelectAllProfileGroupSettingsAsync(profileGroups[0].Id)
                        .ConfigureAwait(false);
                // The setting name and value are compared with String.Equals, which is ordinal and
                // case-sensitive, so "managed" in lower case would not match.
                var biosPasswordSetting = profileGroupSettings?.FirstOrDefault(setting =>
                    Equals(setting.Name, BiosProfilePasswordSettingType));
                if (biosPasswordSetting == null ||
                    !Equals(biosPasswordSetting.Value, BiosManagedProfileVal))
                {
                    return;
                }

                // Without a TPM the check stops here, before it asks whether the password was
                // used.
                if (!biosPasswordHelper.TPMAvailable())
                {
                    logger.LogDebug("TPM not present or not available, skipping PRC-1 check.");
                    return;
                }

                var isBiosPasswordUsed = await biosPasswordHelper.HasBiosPasswordBeenUsedAsync().ConfigureAwait(false);

                if (!isBiosPasswordUsed)
                {
                    return;
                }

                if (!networkHelper.IsInternetConnectivityAvailable())
                {
                    logger.LogDebug(
                        "Cannot Request Force BIOS Password Reset due to unavailable internet connection.");
                    // The reset is deferred instead of dropped, so the next lock or logon event
                    // can retry it.
                    IsBiosPasswordResetFailed = true;
                    return;
                }

                await ResetBiosPasswordAsync().ConfigureAwait(false);
            }
            catch (System.Exception e)
            {
                logger.LogError(e, "Error occurred while running BIOS one time password check.");
            }
        }

        public async Task ProcessBiosPasswordResetAsync()
        {
            try
            {
                // When no earlier attempt was deferred there is nothing to do, so this call costs
                // nothing on most events.
                if (!IsBiosPasswordResetFailed)
                {
                    return;
                }

                if (!networkHelper.IsInternetConnectivityAvailable())
                {
                    logger.LogDebug(
                        "Cannot Request Force BIOS Password Reset due to unavailable internet connection.");
                    return;
                }

                // The flag is cleared before the reset is sent, so if the reset request itself
                // fails the flag stays false. In that case no further retry happens until the
                // check sets it again.
                IsBiosPasswordResetFailed = false;
                await ResetBiosPasswordAsync().ConfigureAwait(false);
            }
            catch (System.Exception e)
            {
                logger.LogError(e, "Error occurred while processing BIOS password reset.");
            }
        }

        private async Task ResetBiosPasswordAsync()
        {
            // The saved value is updated only after the server accepts the forced reset. If the
            // request fails, only a debug log is written.
            if (await biosPasswordHelper.ForceBiosPasswordResetAsync().ConfigureAwait(false))
            {
                await biosPasswordHelper.UpdateSavedValueAsync().ConfigureAwait(false);
            }
            else
            {
                logger.LogDebug("Request to Force BIOS password failed.");
            }
        }
    }
}
