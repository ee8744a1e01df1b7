/*
 * Rebuilds the sample scheduler collection so each SampleType appears once, keeping the row with
 * the greatest LastSentTime. Rows are read first, then RenameTable gates the rebuild. The distinct
 * rows are inserted with SampleType as document id, and DropTable is called. An exception triggers
 * RevertTable and returns false.
 */
using Core.Model;
using LiteDB;
using Microsoft.Extensions.Logging;
using System;
using System.Linq;
using System.Threading.Tasks;
using Provider.LiteDB;

namespace EvviNo.Hub.Storage.LiteDB.Migration.DataMigration
{
	public class MigrateSampleSchedulerModel : MigrateData<SampleSchedulerModel>
	{
		private readonly ILogger<MigrateSampleSchedulerModel> logger;

		public MigrateSampleSchedulerModel(IDbContext dbContext, ILogger<MigrateSampleSchedulerModel> logger) : base(dbContext)
		{
			this.logger = logger;
		}

		public override bool IsMigrationRequired()
		{
			try
			{
				var data = Get().FindAll();
				if (!data.Any())
				{
					return false;
				}

				// Only the first document is checked, and both an empty collection and an
				// exception report that no migration is needed.
				return data.First().RawValue.ContainsKey(nameof(SampleSchedulerModel.SampleType));
			}
			catch (Exception exception)
			{
				logger.LogError(exception, nameof(MigrateSampleSchedulerModel));
			}

			return false;
		}

		public override async Task<bool> MigrateAsync()
		{
			try
			{
				logger.LogInformation("Attempting Migration for SampleSchedulerModel table...");

				// Rows are read before RenameTable and held in memory, so the rebuild works from
				// this snapshot.
				var existingSamples = Get().FindAll().ToList();

				if (RenameTable())
				{
					// Copy old data and use defaults for new fields.
					var existingData = existingSamples.Select(b =>
					{
						BsonValue sampleHash = BsonValue.Null;
						if (b.RawValue != null)
						{
							// A missing SampleHash key leaves sampleHash null, which the coalesce
							// below turns into an empty string.
							b.RawValue.TryGetValue(nameof(SampleSchedulerModel.SampleHash), out sampleHash);
						}

						return new SampleSchedulerModel()
						{
							SampleType = b[nameof(SampleSchedulerModel.SampleType)].AsString,
							LastSentTime = b[nameof(SampleSchedulerModel.LastSentTime)].AsString,
							SampleHash = (string)(sampleHash ?? string.Empty),
						};
					});

					logger.LogInformation("Existing data {noOfRecords}", existingData.Count());

					//Remove duplicate rows
					var existingDistinctData = existingData.GroupBy(s => s.SampleType).Select(g => g.OrderByDescending(s => s.LastSentTime).First());

					BsonMapper.Global.Entity<SampleSchedulerModel>().Id(oid => oid.SampleType, true);

					logger.LogInformation("Inserting data {noOfRecords}", existingDistinctData.Count());

					var numberOfRecords = await InsertAllAsync(existingDistinctData).ConfigureAwait(continueOnCapturedContext: false);
					logger.LogInformation("Data inserted {noOfRecords}", numberOfRecords);

					logger.LogInformation("Dropping table {success}", DropTable());

					return true;
				}
			}
			catch (Exception exception)
			{
				logger.LogError(exception, "Failed to migrate SampleScheduler table");
				logger.LogInformation("Reverting table {success}", RevertTable());
			}

			return false;
		}
	}
}
