/*
 * Copies every sample schedule held by the concrete SampleSchedulerProvider into the
 * ISampleSchedulerProvider store through a single batch save, with a debug log of how many entries
 * moved or that none existed.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Threading.Tasks;
using Core.Provider;
using Provider.SqlLite;

namespace EvviNo.Hub.Storage.LiteDB.Upgrade
{
	public class SampleSchedulerUpgradeProvider : IStorageUpgradeProvider
	{
		private readonly SampleSchedulerProvider sqlLiteSampleSchedulerProvider;
		private readonly ISampleSchedulerProvider sampleSchedulerProvider;
		private readonly ILogger<SampleSchedulerUpgradeProvider> logger;

		public SampleSchedulerUpgradeProvider(
									SampleSchedulerProvider sqlLiteSampleSchedulerProvider,
						ISampleSchedulerProvider sampleSchedulerProvider,
						ILogger<SampleSchedulerUpgradeProvider> logger)
		{
			this.sqlLiteSampleSchedulerProvider = sqlLiteSampleSchedulerProvider;
			this.sampleSchedulerProvider = sampleSchedulerProvider;
			this.logger = logger;
		}

		public async Task UpgradeAsync()
		{
			// GetAllSampleSchedule is a synchronous array read; both null and an empty array take
			// the else branch, so the target store is never called with nothing to save.
			var SampleSchedulers = sqlLiteSampleSchedulerProvider.GetAllSampleSchedule();
			if (SampleSchedulers != null && SampleSchedulers.Length > 0)
			{
				logger.LogDebug("Number of rows migrated for SampleScheduler : {count}", SampleSchedulers.Length);
				await sampleSchedulerProvider.SaveSampleScheduleAsync(SampleSchedulers);
			}
			else
			{
				logger.LogDebug("No entries found for SampleScheduler");
			}
		}
	}
}
