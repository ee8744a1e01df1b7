/*
 * Copies the single stored access token from the source provider into the IAccessTokenProvider
 * store, writing only the token string and logging whether an entry was moved.
 */
using Microsoft.Extensions.Logging;
using System.Threading.Tasks;
using Core.Provider;
using Provider.SqlLite;

namespace EvviNo.Hub.Storage.LiteDB.Upgrade
{
	public class AccessTokenUpgradeProvider : IStorageUpgradeProvider
	{
		private readonly AccessTokenProvider sqlLiteAccessTokenProvider;
		private readonly IAccessTokenProvider accessTokenProvider;
		private readonly ILogger<AccessTokenUpgradeProvider> logger;

		public AccessTokenUpgradeProvider(
						AccessTokenProvider sqlLiteAccessTokenProvider,
						IAccessTokenProvider accessTokenProvider,
						ILogger<AccessTokenUpgradeProvider> logger)
		{
			this.sqlLiteAccessTokenProvider = sqlLiteAccessTokenProvider;
			this.accessTokenProvider = accessTokenProvider;
			this.logger = logger;
		}

		public async Task UpgradeAsync()
		{
			// GetTokenAsync yields one token object, not a collection, so the migrated count is
			// logged as a fixed 1, and a null result counts as no entries.
			var token = await sqlLiteAccessTokenProvider.GetTokenAsync().ConfigureAwait(false);
			if (token != null)
			{
				logger.LogDebug("Number of rows migrated for AccessToken : {count}", 1);
				await accessTokenProvider.SaveTokenAsync(token?.Token).ConfigureAwait(false);
			}
			else
			{
				logger.LogDebug("No entries found for AccessToken");
			}
		}
	}
}
