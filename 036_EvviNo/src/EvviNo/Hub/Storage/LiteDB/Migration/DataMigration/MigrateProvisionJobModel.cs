/*
 * Rewrites stored provision jobs from the older entity shape into ProvisionJobModel, keeping one
 * record per PolicyJobId. IsMigrationRequired inspects the first stored document. MigrateAsync
 * then calls RenameTable, reads the old documents through GetDataSet, converts and inserts them,
 * and finally calls DropTable. An exception inside MigrateAsync triggers RevertTable and a false
 * result, while a false from RenameTable returns false without reverting.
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
	public class MigrateProvisionJobModel : MigrateData<ProvisionJobModel>
	{
		private readonly ILogger<MigrateProvisionJobModel> logger;

		public MigrateProvisionJobModel(IDbContext dbContext, ILogger<MigrateProvisionJobModel> logger) : base(dbContext)
		{
			Enforce.NotNull(logger, nameof(logger));

			this.logger = logger;
		}

		public override bool IsMigrationRequired()
		{
			try
			{
				var liteCollection = Get();

				// An empty collection gives false. Otherwise only the first document is checked,
				// so a mixed collection is judged by that one record.
				return liteCollection.Count() > 0 && liteCollection.FindAll().First().ContainsKey(nameof(EntityModel.ProvisionJobModel.PolicyJobId));
			}
			catch (Exception e)
			{
				logger.LogError(e, nameof(MigrateProvisionJobModel));
			}

			// Reached only after an exception, so a failed check asks for migration.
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

					var oldData = GetDataSet<EntityModel.ProvisionJobModel>().FindAll().ToList();
					//Remove duplicate jobs
					var uniqueJobs = oldData.Select(x => x.PolicyJobId).Distinct();

					var newData = new System.Collections.Generic.List<ProvisionJobModel>();
					foreach (var jobId in uniqueJobs)
					{
						// Example: three rows for job A with Status 0, 1 and 2 yield the Status 1
						// row. If no row has Status 1, the first row for A is kept.
						var data = oldData.FirstOrDefault(x => x.PolicyJobId == jobId && //If there was a job that was not executed/queued, we should consider that
						x.Status == 1);

						if (data == null)
						{
							//Just pick any other job we have
							data = oldData.First(x => x.PolicyJobId == jobId);
						}

						//Convert to newer data model
						newData.Add(new ProvisionJobModel()
						{
							PolicyJobId = data.PolicyJobId,
							ConditionPayload = data.ConditionPayload,
							Description = data.Description,
							FrequencyLimit = data.FrequencyLimit,
							InterrrogaterSent = data.InterrrogaterSent,
							LastProcessedTime = data.LastProcessedTime,
							LogFileHash = data.LogFileHash,
							Logs = data.Logs, //Some logs will be dropped, but ok
							Name = data.Name,
							PauseResume = data.PauseResume,
							Products = data.Products,
							ResultCode = data.ResultCode,
							RetryCount = data.RetryCount,
							Status = data.Status
						});
					}

					logger.LogInformation("Inserting data {noOfRecords}", newData.Count);

					// Registers PolicyJobId as the document id on LiteDB's global mapper before
					// inserting, so the new records are keyed by it. The setting applies to this
					// type for the whole process, not just this migration.
					BsonMapper.Global.Entity<ProvisionJobModel>().Id(oid => oid.PolicyJobId, true);
					var noOfRecords = await InsertAllAsync(newData).ConfigureAwait(continueOnCapturedContext: false);

					logger.LogInformation("Data inserted {noOfRecords}", noOfRecords);

					logger.LogInformation("Dropping table {success}", DropTable());

					return true;
				}
			}
			catch (Exception e)
			{
				logger.LogError(e, nameof(MigrateProvisionJobModel));
				logger.LogInformation("Reverting table {success}", RevertTable());
			}

			return false;
		}
	}
}
