/*
 * Copies every time window from the concrete TimeWindowRepository into the ITimeWindowRepository
 * store; the read and the batch save are both awaited with ConfigureAwait(false), so their
 * continuations do not resume on the captured context.
 */
using LanvaRen.UEM.TimeWindow.Repositories;
using Microsoft.Extensions.Logging;
using System.Threading.Tasks;
using Provider.SqlLite;

namespace EvviNo.Hub.Storage.LiteDB.Upgrade
{
    public class TimeWindowUpgradeProvider : IStorageUpgradeProvider
    {
		private readonly TimeWindowRepository sqlLiteTimeWindowProvider;
		private readonly ITimeWindowRepository timeWindowProvider;
		private readonly ILogger<TimeWindowUpgradeProvider> logger;

		public TimeWindowUpgradeProvider(
			TimeWindowRepository sqlLiteTimeWindowProvider,
			ITimeWindowRepository timeWindowProvider,
			ILogger<TimeWindowUpgradeProvider> logger)
		{
			this.sqlLiteTimeWindowProvider = sqlLiteTimeWindowProvider;
			this.timeWindowProvider = timeWindowProvider;
			this.logger = logger;
		}
		public async Task UpgradeAsync()
		{
			// A null or empty result from GetAllAsync skips SaveAsync and only logs that no
			// TimeWindow entries exist.
			var timeWindows = await sqlLiteTimeWindowProvider.GetAllAsync().ConfigureAwait(false);
			if (timeWindows != null && timeWindows.Count > 0)
			{
				logger.LogDebug("Number of rows migrated for TimeWindow : {count}", timeWindows.Count);
				await timeWindowProvider.SaveAsync(timeWindows).ConfigureAwait(false);
			}
			else
			{
				logger.LogDebug("No entries found for TimeWindow");
			}
		}
	}
}
