/*
 * Migrates script execution details from the concrete ScriptExecutionDetailProvider to the
 * IScriptExecutionDetailsProvider store: a single synchronous read of every entry, then one
 * awaited batch save, with a debug log either way.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Threading.Tasks;
using Core.Provider;
using Provider.SqlLite;

namespace EvviNo.Hub.Storage.LiteDB.Upgrade
{
	public class ScriptExecutionDetailsUpgradeProvider : IStorageUpgradeProvider
	{
		private readonly ScriptExecutionDetailProvider sqlLiteScriptExecutionDetailProvider;
		private readonly IScriptExecutionDetailsProvider scriptExecutionDetailsProvider;
		private readonly ILogger<ScriptExecutionDetailsUpgradeProvider> logger;

		public ScriptExecutionDetailsUpgradeProvider(ScriptExecutionDetailProvider sqlLiteScriptExecutionDetailProvider,
									IScriptExecutionDetailsProvider scriptExecutionDetailsProvider,
									ILogger<ScriptExecutionDetailsUpgradeProvider> logger)
		{
			this.sqlLiteScriptExecutionDetailProvider = sqlLiteScriptExecutionDetailProvider;
			this.scriptExecutionDetailsProvider = scriptExecutionDetailsProvider;
			this.logger = logger;
		}

		public async Task UpgradeAsync()
		{
			// Null and an empty collection are treated the same: the save is skipped and a "No
			// entries found" message is logged, so the target store is not touched.
			var ScriptExecutionDetails = sqlLiteScriptExecutionDetailProvider.GetScriptExecutionDetails();
			if (ScriptExecutionDetails != null && ScriptExecutionDetails.Count > 0)
			{
				logger.LogDebug("Number of rows migrated for ScriptExecutionDetail : {count}", ScriptExecutionDetails.Count);
				await scriptExecutionDetailsProvider.SaveExecutionDetailsAsync(ScriptExecutionDetails);
			}
			else
			{
				logger.LogDebug("No entries found for ScriptExecutionDetail");
			}
		}
	}
}
