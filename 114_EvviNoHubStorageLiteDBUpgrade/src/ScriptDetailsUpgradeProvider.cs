/*
 * Copies all script details from the concrete ScriptDetailsProvider into the
 * IScriptDetailsProvider store in one batch, logging the row count or that there were none.
 */
using Microsoft.Extensions.Logging;
using System.Linq;
using System.Threading.Tasks;
using Core.Provider;
using Provider.SqlLite;

namespace EvviNo.Hub.Storage.LiteDB.Upgrade
{
	public class ScriptDetailsUpgradeProvider : IStorageUpgradeProvider
	{
		private readonly ScriptDetailsProvider sqlLiteScriptDetailsProvider;
		private readonly IScriptDetailsProvider scriptDetailsProvider;
		private readonly ILogger<ScriptDetailsUpgradeProvider> logger;

		public ScriptDetailsUpgradeProvider(ScriptDetailsProvider sqlLiteScriptDetailsProvider,
									IScriptDetailsProvider scriptDetailsProvider,
									ILogger<ScriptDetailsUpgradeProvider> logger)
		{
			this.sqlLiteScriptDetailsProvider = sqlLiteScriptDetailsProvider;
			this.scriptDetailsProvider = scriptDetailsProvider;
			this.logger = logger;
		}

		public async Task UpgradeAsync()
		{
			var scriptDetails = sqlLiteScriptDetailsProvider.GetAllScript();
			if (scriptDetails != null && scriptDetails.Count > 0)
			{
				logger.LogDebug("Number of rows migrated for ScriptDetails : {count}", scriptDetails.Count);
				// The collection from GetAllScript is copied into a List with LINQ's ToList before
				// it is passed to SaveScriptAsync; the count logged above is taken from the
				// original collection.
				await scriptDetailsProvider.SaveScriptAsync(scriptDetails.ToList());
			}
			else
			{
				logger.LogDebug("No entries found for ScriptDetails");
			}
		}
	}
}
