/*
 * Copies all profile groups from the concrete ProfileGroupProvider into the IProfileGroupProvider
 * store as one batch, or logs that there were none.
 */
using Microsoft.Extensions.Logging;
using System.Threading.Tasks;
using Core.Provider;
using Provider.SqlLite;

namespace EvviNo.Hub.Storage.LiteDB.Upgrade
{
	public class ProfileGroupUpgradeProvider : IStorageUpgradeProvider
	{
		private readonly ProfileGroupProvider sqlLiteProfileGroupProvider;
		private readonly IProfileGroupProvider profileGroupProvider;
		private readonly ILogger<ProfileGroupUpgradeProvider> logger;

		public ProfileGroupUpgradeProvider(
						ProfileGroupProvider sqlLiteProfileGroupProvider,
						IProfileGroupProvider profileGroupProvider,
						ILogger<ProfileGroupUpgradeProvider> logger)
		{
			this.sqlLiteProfileGroupProvider = sqlLiteProfileGroupProvider;
			this.profileGroupProvider = profileGroupProvider;
			this.logger = logger;
		}

		public async Task UpgradeAsync()
		{
			// The source is read through GetAllProfileGroupSettings and the resulting collection
			// is passed unchanged to SaveProfileGroupAsync; null or zero items skip the write and
			// only log.
			var profileGroups = sqlLiteProfileGroupProvider.GetAllProfileGroupSettings();
			if (profileGroups != null && profileGroups.Count > 0)
			{
				logger.LogDebug("Number of rows migrated for ProfileGroup : {count}", profileGroups.Count);
				await profileGroupProvider.SaveProfileGroupAsync(profileGroups);
			}
			else
			{
				logger.LogDebug("No entries found for ProfileGroup");
			}
		}
	}
}
