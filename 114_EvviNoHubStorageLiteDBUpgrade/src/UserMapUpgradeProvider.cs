/*
 * Migrates user mappings from the concrete UserMapProvider into the IUserMapProvider store in one
 * awaited batch, logging the count or that there were none.
 */
using Microsoft.Extensions.Logging;
using System.Threading.Tasks;
using Core.Provider;
using Provider.SqlLite;

namespace EvviNo.Hub.Storage.LiteDB.Upgrade
{
	public class UserMapUpgradeProvider : IStorageUpgradeProvider
	{
		private readonly UserMapProvider sqlLiteUserMapProvider;
		private readonly IUserMapProvider userMapProvider;
		private readonly ILogger<UserMapUpgradeProvider> logger;

		public UserMapUpgradeProvider(
						UserMapProvider sqlLiteUserMapProvider,
						IUserMapProvider userMapProvider,
						ILogger<UserMapUpgradeProvider> logger)
		{
			this.sqlLiteUserMapProvider = sqlLiteUserMapProvider;
			this.userMapProvider = userMapProvider;
			this.logger = logger;
		}

		public async Task UpgradeAsync()
		{
			// This is read synchronously; only a non-null collection with at least one mapping
			// reaches SaveUserMappingsAsync, so an empty source leaves the target unchanged.
			var userMappings = sqlLiteUserMapProvider.GetAllUserMappings();
			if (userMappings != null && userMappings.Count > 0)
			{
				logger.LogDebug("Number of rows migrated for UserMap : {count}", userMappings.Count);
				await userMapProvider.SaveUserMappingsAsync(userMappings).ConfigureAwait(false);
			}
			else
			{
				logger.LogDebug("No entries found for UserMap");
			}
		}
	}
}
