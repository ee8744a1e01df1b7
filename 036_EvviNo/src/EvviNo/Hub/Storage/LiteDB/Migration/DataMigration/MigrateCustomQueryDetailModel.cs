/*
 * Migrates the custom query detail collection so that every row carries a user SID and rows are
 * unique by CompositeKey. IsMigrationRequired inspects the stored documents. MigrateAsync calls
 * RenameTable, loads the rows, fills blank UserSid values from the logged-in user, deduplicates
 * and inserts them, then calls DropTable. If anything throws, it calls RevertTable.
 */
using Core.Model;
using LiteDB;
using Microsoft.Extensions.Logging;
using Provider.LiteDB;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace EvviNo.Hub.Storage.LiteDB.Migration.DataMigration
{
    /// <summary>
    /// This is the class to perform migration of customquerydetail collection
    /// </summary>
    public class MigrateCustomQueryDetailModel : MigrateData<CustomQueryDetailModel>
    {
        private readonly ILogger<MigrateCustomQueryDetailModel> logger;

        public MigrateCustomQueryDetailModel(IDbContext dbContext, ILogger<MigrateCustomQueryDetailModel> logger) : base(dbContext)
        {
            this.logger = logger;
        }

        /// <summary>
        /// Migration is required if 
        /// <para>
        /// 1. the first record is an int (which means its an autoincrement of LiteDb instead of Guid where we added manual ids)
        /// OR
        /// 2. There is no user Sid;
        /// OR
        /// 3. user Sid is empty
        /// </para>
        /// </summary>
        /// <returns></returns>
        public override bool IsMigrationRequired()
        {
            try
            {
                var documents = Get().FindAll().ToList();
                var hasRecords = documents.Count > 0;
                // Migration is required if the first document has an integer _id, if the first
                // document has no UserSid, or if any document has a blank UserSid. The blank check
                // runs only when the first document has the field.
                var hasAutoIncrementedRecord = hasRecords && int.TryParse(documents.First().RawValue["_id"].ToString(), out _);
                var hasNoUserSidRecords = hasRecords && !documents.First().ContainsKey("UserSid");
                var hasEmptyUserSid = hasRecords && !hasNoUserSidRecords && documents.Any(doc => string.IsNullOrWhiteSpace(doc["UserSid"]));
                return hasNoUserSidRecords || hasEmptyUserSid ||hasAutoIncrementedRecord;
            }
            catch (Exception e)
            {
                logger.LogError(e, nameof(MigrateCustomQueryDetailModel));
            }
            // A failed check is logged and treated as requiring migration.
            return true;
        }

        public override async Task<bool> MigrateAsync()
        {
            try
            {
                logger.LogInformation("Attempting Migration for CustomQueryDetailModel table...");

                if (RenameTable())
                {
                    // Single throws unless exactly one UserMapModel row is LoggedIn. That
                    // exception reaches the catch block, which reverts the table and returns
                    // false.
                    var userMap = GetDataSetFromTable<UserMapModel>().FindAll().Single(x => x.Status == UserState.LoggedIn);
                    var toInsert = GetDataSet<CustomQueryDetailModel>().FindAll().ToList();


                    foreach (var o in toInsert)
                    {
                        if (string.IsNullOrWhiteSpace(o.UserSid))
                        {
                            o.UserSid = userMap.UserSid;
                        }
                    }

                    // CompositeKey becomes the document key with auto id on the global BsonMapper
                    // before the insert.
                    global::LiteDB.BsonMapper.Global.Entity<CustomQueryDetailModel>().Id(oid => oid.CompositeKey, true);
                    // Rows that share a CompositeKey collapse to the first one loaded. For
                    // example, three rows with one key are inserted as a single row.
                    var reducedInsert = toInsert.GroupBy(o => o.CompositeKey).Select(group => group.First()).ToList();


                    logger.LogInformation("Inserting data {noOfRecords}", reducedInsert.Count);
                    var result = await InsertAllAsync(reducedInsert).ConfigureAwait(false);
                    logger.LogInformation("Data inserted {noOfRecords}", result);
                    logger.LogInformation("Dropping table {success}", DropTable());
                    logger.LogInformation("Migration for CustomQueryDetailModel table completed successfully");
                    return true;
                }
            }
            catch (Exception e)
            {
                logger.LogError(e, nameof(MigrateCustomQueryDetailModel));
                logger.LogInformation("Reverting table {success}", RevertTable());
            }
            return false;
        }
    }
}
