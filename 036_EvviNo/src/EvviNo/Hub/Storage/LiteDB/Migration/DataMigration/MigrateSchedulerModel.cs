/*
 * Converts stored scheduler entries from the older entity shape into SchedulerModel, copying
 * fields across, taking Uuid from the old Id and parsing the State text into SchedulerState.
 * MigrateAsync runs only when RenameTable reports success, then inserts all converted rows and
 * calls DropTable. An exception at any step calls RevertTable and returns false.
 */
using Core.Model;
using LiteDB;
using Microsoft.Extensions.Logging;
using System;
using System.Linq;
using System.Threading.Tasks;
using EvviNo.Hub.Win32Agent.Common.Util;
using Provider.LiteDB;
using EntityModel = EvviNo.Hub.Storage.LiteDB.Migration.DataMigration.Entities;

namespace EvviNo.Hub.Storage.LiteDB.Migration.DataMigration
{
	public class MigrateSchedulerModel : MigrateData<SchedulerModel>
	{
		private readonly ILogger<MigrateSchedulerModel> logger;

		public MigrateSchedulerModel(IDbContext dbContext, ILogger<MigrateSchedulerModel> logger) : base(dbContext)
		{
			Enforce.NotNull(logger, nameof(logger));

			this.logger = logger;
		}

		public override bool IsMigrationRequired()
		{
			try
			{
				var liteCollection = Get();

				// True only when the collection is non-empty and its first document has
				// ActionAndContext but no Uuid. A thrown exception falls through to return true.
				return liteCollection.Count() > 0 && liteCollection.FindAll().First().ContainsKey(nameof(EntityModel.SchedulerModel.ActionAndContext)) && !liteCollection.FindAll().First().ContainsKey(nameof(SchedulerModel.Uuid));
			}
			catch (Exception e)
			{
				logger.LogError(e, nameof(MigrateSchedulerModel));
			}

			return true;
		}

		public override async Task<bool> MigrateAsync()
		{
			try
			{
				logger.LogInformation("Attempting Migration...");
				if (RenameTable())
				{
					logger.LogInformation("Renamed table");

					var oldData = GetDataSet<EntityModel.SchedulerModel>().FindAll();
					var newData = new System.Collections.Generic.List<SchedulerModel>();
					// There is no de-duplication here, so every old row becomes one new row.
					// Enum.Parse is case-sensitive and throws on a name not in SchedulerState,
					// which abandons the whole conversion into the catch block and its revert.
					foreach (var data in oldData)
					{
						//Convert to newer data model
						newData.Add(new SchedulerModel()
						{
							ActionAndContext = data.ActionAndContext,
							LastRunTime = data.LastRunTime,
							NextRunTime = data.NextRunTime,
							StepName = data.StepName,
							StepScheduleMessageTypeName = data.StepScheduleMessageTypeName,
							Uuid = data.Id,
							IntervalInMins = data.IntervalInMins,
							State = (SchedulerState)Enum.Parse(typeof(SchedulerState), data.State)
						});
					}

					logger.LogInformation("Inserting data {noOfRecords}", newData.Count);
					var noOfRecords = await InsertAllAsync(newData).ConfigureAwait(continueOnCapturedContext: false);

					logger.LogInformation("Data inserted {noOfRecords}", noOfRecords);

					logger.LogInformation("Dropping table {success}", DropTable());

					return true;
				}
			}
			catch (Exception e)
			{
				logger.LogError(e, nameof(MigrateSchedulerModel));
				logger.LogInformation("Reverting table {success}", RevertTable());
			}

			return false;
		}
	}
}
