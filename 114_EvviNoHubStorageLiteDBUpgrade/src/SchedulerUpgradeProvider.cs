/*
 * Migrates workflow scheduler entries from the concrete SchedulerProvider to the
 * ISchedulerProvider store: an awaited read of all entries followed by one AddOrUpdateAsync batch.
 */
using Microsoft.Extensions.Logging;
using System.Threading.Tasks;
using Core.Provider;
using Provider.SqlLite;

namespace EvviNo.Hub.Storage.LiteDB.Upgrade
{
	public class SchedulerUpgradeProvider : IStorageUpgradeProvider
	{
		private readonly SchedulerProvider sqlLiteSchedulerProvider;
		private readonly ISchedulerProvider schedulerProvider;
		private readonly ILogger<SchedulerUpgradeProvider> logger;

		public SchedulerUpgradeProvider(
					SchedulerProvider sqlLiteSchedulerProvider,
						ISchedulerProvider schedulerProvider,
						ILogger<SchedulerUpgradeProvider> logger)
		{
			this.sqlLiteSchedulerProvider = sqlLiteSchedulerProvider;
			this.schedulerProvider = schedulerProvider;
			this.logger = logger;
		}

		public async Task UpgradeAsync()
		{
			var schedulers = await sqlLiteSchedulerProvider.GetAllAsync();
			if (schedulers != null && schedulers.Count > 0)
			{
				logger.LogDebug("Number of rows migrated for WorkflowScheduler : {count}", schedulers.Count);
				// AddOrUpdateAsync is given the whole collection at once; a null or empty read
				// skips it and logs that no WorkflowScheduler entries exist.
				await schedulerProvider.AddOrUpdateAsync(schedulers);
			}
			else
			{
				logger.LogDebug("No entries found for WorkflowScheduler");
			}
		}
	}
}
