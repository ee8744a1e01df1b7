/*
 * Rebuilds the DeviceSensorValueModel collection so it holds one row per AttributeUuid, keyed by
 * CompositeKey, and fills a blank UserSid from the single active user. IsMigrationRequired
 * inspects the raw documents. MigrateAsync reads the old rows through the base rename-to-temp flow
 * while the global mapper is keyed on AttributeUuid, keeps the latest row per AttributeUuid, and
 * reinserts it under CompositeKey before dropping the temp copy. An exception reverts the temp
 * copy, and the mapper is left keyed on CompositeKey either way.
 */
namespace EvviNo.Hub.Storage.LiteDB.Migration.DataMigration
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;

    using global::LiteDB;

    using Microsoft.Extensions.Logging;

    using Provider.LiteDB;

    using Core.Model;

    using EvviNo.Hub.Win32Agent.Common.Util;

    /// <summary>
    /// Migrating a lite db
    /// </summary>
    public class MigrateDeviceSensorValueModel : MigrateData<DeviceSensorValueModel>
    {
        private readonly ILogger<MigrateDeviceSensorValueModel> logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="MigrateDeviceSensorValueModel"/> class.
        /// </summary>
        /// <param name="dbContext">Database Context</param>
        /// <param name="logger">Logger</param>
        public MigrateDeviceSensorValueModel(IDbContext dbContext, ILogger<MigrateDeviceSensorValueModel> logger)
            : base(dbContext)
        {
            this.logger = logger;
        }

        /// <inheritdoc/>
        public override bool IsMigrationRequired()
        {
            try
            {
                // All raw documents are loaded; an empty collection makes all three flags false,
                // so no migration runs.
                var data = this.Get().FindAll().ToList();
                var recordExists = data.Count > 0;
                // True when the first document's _id text contains no underscore; only the first
                // document is checked.
                var alreadyMigrated = recordExists
                                      && !data.First().RawValue["_id"].ToString().Contains("_");
                // True when the first document has no UserSid field at all.
                var canBeMigrated = recordExists
                                    && !data.First().ContainsKey(nameof(DeviceSensorValueModel.UserSid));
                // Checked only when the first document has UserSid: true if any document's UserSid
                // is empty or whitespace.
                var containsMultipleEntries = recordExists
                                              && !canBeMigrated
                                              && data.Any(
                                                  doc => string.IsNullOrWhiteSpace(
                                                      doc[nameof(DeviceSensorValueModel.UserSid)]));

                return canBeMigrated || containsMultipleEntries || alreadyMigrated;
            }
            catch (Exception e)
            {
                this.logger.LogError(e, nameof(MigrateDeviceSensorValueModel));
            }

            // A read or inspection error is logged and treated as needing migration.
            return true;
        }

        /// <inheritdoc/>
        public override async Task<bool> MigrateAsync()
        {
            try
            {
                this.logger.LogInformation("Attempting Migration for DeviceSensorValueModel table...");

                // Single throws when no user, or more than one user, is Active. The catch then
                // calls RevertTable, which returns false unless a temp copy is left over.
                var activeUser = this.GetDataSetFromTable<UserMapModel>().FindAll().Single(
                    x => x.Status == UserState.Active);

                // The old rows store AttributeUuid as their _id, so the mapper is keyed on it
                // while they are read back.
                BsonMapper.Global.Entity<DeviceSensorValueModel>().Id(x => x.AttributeUuid);

                if (this.RenameTable())
                {
                    this.logger.LogInformation("Renamed table");
                    var deviceSensorValueModels = this.GetDataSet<DeviceSensorValueModel>().FindAll().ToList();
                    var attributeUuidList = deviceSensorValueModels.Select(x => x.AttributeUuid).Distinct();
                    var records = new List<DeviceSensorValueModel>();
                    foreach (var deviceSensorValueModelId in attributeUuidList)
                    {
                        var entityList = deviceSensorValueModels.Where(x => x.AttributeUuid == deviceSensorValueModelId);
                        if (entityList == null) continue;

                        var record = this.GetValidDeviceSensorValueModel(entityList, activeUser);
                        if (record != null)
                        {
                            records.Add(record);
                        }
                    }

                    this.logger.LogInformation("Inserting data {noOfRecords}", records.Count);
                    // Switched before the insert so the new documents take CompositeKey as their
                    // _id.
                    BsonMapper.Global.Entity<DeviceSensorValueModel>().Id(x => x.CompositeKey);
                    var inserted = await this.InsertAllAsync(records).ConfigureAwait(false);
                    this.logger.LogInformation("Data inserted {noOfRecords}", inserted);

                    // The temp copy is dropped only after the insert returns. An insert exception
                    // instead reverts the temp copy over the partly written live collection.
                    this.logger.LogInformation("Dropping table {success}", this.DropTable());

                    this.logger.LogInformation(
                        "Migration for DeviceSensorValueModel table completed successfully");
                    return true;
                }
            }
            catch (Exception e)
            {
                this.logger.LogError(e, nameof(MigrateDeviceSensorValueModel));
                this.logger.LogInformation("Reverting table {success}", this.RevertTable());
            }
            finally
            {
                BsonMapper.Global.Entity<DeviceSensorValueModel>().Id(x => x.CompositeKey);
            }

            // Reached when RenameTable returned false or an exception was caught; the handler then
            // retries.
            return false;
        }

        private DeviceSensorValueModel GetValidDeviceSensorValueModel(
            IEnumerable<DeviceSensorValueModel> deviceSensorValueModels,
            UserMapModel activeUser)
        {
            // Keeps the row with the latest LastExecutedTime. Example: rows for A at times 1, 3
            // and 2, plus one row for B, yield A at time 3 and B.
            var data = deviceSensorValueModels.OrderByDescending(x => x.LastExecutedTime).FirstOrDefault();
            if (data != null)
            {
                this.logger.LogInformation(
                    "Inserting row with {AttributeUuid}, {LastExecutedTime}",
                    data.AttributeUuid,
                    data.LastExecutedTime);

                //Update user sid mapping
                if (string.IsNullOrWhiteSpace(data.UserSid))
                {
                    // An existing UserSid is kept; only a blank one takes the active user's SID.
                    data.UserSid = activeUser.UserSid;
                }
                return data;
            }

            return null;
        }
    }
}
