/*
 * Copies script variables from the concrete ScriptVariableProvider into the
 * IScriptVariableProvider store in one batch call, or logs that there were none to move.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Threading.Tasks;
using Core.Provider;
using Provider.SqlLite;

namespace EvviNo.Hub.Storage.LiteDB.Upgrade
{
	public class ScriptVariableUpgradeProvider : IStorageUpgradeProvider
	{
		private readonly ScriptVariableProvider sqlLiteScriptVariableProvider;
		private readonly IScriptVariableProvider scriptVariableProvider;
		private readonly ILogger<ScriptVariableUpgradeProvider> logger;

		public ScriptVariableUpgradeProvider(ScriptVariableProvider sqlLiteScriptVariableProvider,
									IScriptVariableProvider scriptVariableProvider,
									ILogger<ScriptVariableUpgradeProvider> logger)
		{
			this.sqlLiteScriptVariableProvider = sqlLiteScriptVariableProvider;
			this.scriptVariableProvider = scriptVariableProvider;
			this.logger = logger;
		}

		public async Task UpgradeAsync()
		{
			// GetScriptVariableInfo returns the whole set synchronously; when its Count is above
			// zero, that Count is logged and the same collection is handed unchanged to
			// SaveScriptVariablesAsync.
			var scriptVariables = sqlLiteScriptVariableProvider.GetScriptVariableInfo();
			if (scriptVariables != null && scriptVariables.Count > 0)
			{
				logger.LogDebug("Number of rows migrated for ScriptVariable : {count}", scriptVariables.Count);
				await scriptVariableProvider.SaveScriptVariablesAsync(scriptVariables);
			}
			else
			{
				logger.LogDebug("No entries found for ScriptVariable");
			}
		}
	}
}
