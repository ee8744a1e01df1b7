/*
 * Moves telemetry settings read from the concrete TelemetrySettingsProvider into the
 * ITelemetrySettingsProvider store with a single SaveSettingAsync call, after logging how many
 * entries are being migrated.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Threading.Tasks;
using Core.Provider;
using Provider.SqlLite;

namespace EvviNo.Hub.Storage.LiteDB.Upgrade
{
	public class TelemetrySettingsUpgradeProvider : IStorageUpgradeProvider
	{
		private readonly TelemetrySettingsProvider sqlLiteTelemetrySettingsProvider;
		private readonly ITelemetrySettingsProvider telemetrySettingsProvider;
		private readonly ILogger<TelemetrySettingsUpgradeProvider> logger;

		public TelemetrySettingsUpgradeProvider(TelemetrySettingsProvider sqlLiteTelemetrySettingsProvider,
					ITelemetrySettingsProvider telemetrySettingsProvider,
					ILogger<TelemetrySettingsUpgradeProvider> logger)
		{
			this.sqlLiteTelemetrySettingsProvider = sqlLiteTelemetrySettingsProvider;
			this.telemetrySettingsProvider = telemetrySettingsProvider;
			this.logger = logger;
		}

		public async Task UpgradeAsync()
		{
			// GetSettings is read synchronously; a null or empty result skips the save and logs
			// "No entries found", so the target store keeps whatever it already holds.
			var telemetrySettings = sqlLiteTelemetrySettingsProvider.GetSettings();
			if (telemetrySettings != null && telemetrySettings.Count > 0)
			{
				logger.LogDebug("Number of rows migrated for TelemetrySettings : {count}", telemetrySettings.Count);
				await telemetrySettingsProvider.SaveSettingAsync(telemetrySettings);
			}
			else
			{
				logger.LogDebug("No entries found for TelemetrySettings");
			}
		}
	}
}
