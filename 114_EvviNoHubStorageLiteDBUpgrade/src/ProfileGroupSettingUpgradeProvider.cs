/*
 * Migrates profile group settings from the concrete ProfileGroupSettingProvider to the
 * IProfileGroupSettingProvider store: one synchronous read of all rows, then one awaited batch
 * save.
 */
using Microsoft.Extensions.Logging;
using System.Threading.Tasks;
using Core.Provider;
using Provider.SqlLite;

namespace EvviNo.Hub.Storage.LiteDB.Upgrade
{
	public class ProfileGroupSettingUpgradeProvider : IStorageUpgradeProvider
	{
		/// <summary>
		/// Source of the rows; it is only read here, and nothing is removed from it.
		/// </summary>
		private readonly ProfileGroupSettingProvider sqlLiteProfileGroupSettingProvider;
		private readonly IProfileGroupSettingProvider profileGroupSettingProvider;
		private readonly ILogger<ProfileGroupSettingUpgradeProvider> logger;

		public ProfileGroupSettingUpgradeProvider(
						ProfileGroupSettingProvider sqlLiteProfileGroupSettingProvider,
						IProfileGroupSettingProvider profileGroupSettingProvider,
						ILogger<ProfileGroupSettingUpgradeProvider> logger)
		{
			this.sqlLiteProfileGroupSettingProvider = sqlLiteProfileGroupSettingProvider;
			this.profileGroupSettingProvider = profileGroupSettingProvider;
			this.logger = logger;
		}

		public async Task UpgradeAsync()
		{
			// Both null and an empty collection take the else branch, so the save is called only
			// with at least one row, and the logged count is the number handed to the save.
			var profileGroupSettings = sqlLiteProfileGroupSettingProvider.GetAllProfileGroupSettings();
			if (profileGroupSettings != null && profileGroupSettings.Count > 0)
			{
				logger.LogDebug("Number of rows migrated for ProfileGroupSetting : {count}", profileGroupSettings.Count);
				await profileGroupSettingProvider.SaveProfileGroupSettingAsync(profileGroupSettings);
			}
			else
			{
				logger.LogDebug("No entries found for ProfileGroupSetting");
			}
		}
	}
}
