/*
 * Moves every agent setting read from the concrete AgentSettingsProvider into the
 * IAgentSettingsProvider store in one batch call, logging either the count or that nothing was
 * found.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Threading.Tasks;
using Core.Provider;
using Provider.SqlLite;

namespace EvviNo.Hub.Storage.LiteDB.Upgrade
{
	public class AgentSettingUpgradeProvider : IStorageUpgradeProvider
	{
		private readonly AgentSettingsProvider settingsProvider;
		private readonly IAgentSettingsProvider agentSettingsProvider;
		private readonly ILogger<AgentSettingUpgradeProvider> logger;

		public AgentSettingUpgradeProvider(
					AgentSettingsProvider settingsProvider,
						IAgentSettingsProvider agentSettingsProvider,
						ILogger<AgentSettingUpgradeProvider> logger)
		{
			this.settingsProvider = settingsProvider;
			this.agentSettingsProvider = agentSettingsProvider;
			this.logger = logger;
		}
		public async Task UpgradeAsync()
		{
			// GetAllSettings is synchronous and returns an array; a null or zero-length result
			// skips the save entirely, so the target store is left untouched.
			var settings = settingsProvider.GetAllSettings();
			if (settings != null && settings.Length > 0)
			{
				logger.LogDebug("Number of rows migrated for AgentSettings : {count}", settings.Length);
				await agentSettingsProvider.SaveAgentSettingAsync(settings);
			}
			else
			{
				logger.LogDebug("No entries found for AgentSettings");
			}
		}
	}
}
