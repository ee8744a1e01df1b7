/*
 * Collapses duplicate baseline status rows so that each BaselineId keeps one record.
 * IsMigrationRequired compares the stored row count with the number of distinct BaselineId values
 * and asks for migration when they differ. MigrateAsync calls RenameTable, loads all old-format
 * rows and picks one survivor per BaselineId through GetValidBaselineToPersist. It then inserts
 * the survivors with InsertAllAsync and calls DropTable. Any exception during migration is logged,
 * RevertTable is called and the method returns false.
 */
using Core.Model;

using LiteDB;

using Microsoft.Extensions.Logging;

using Provider.LiteDB;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using EvviNo.Hub.Storage.LiteDB.Migration.DataMigration.Entities;
using EvviNo.Hub.Win32Agent.Common.Util;

namespace EvviNo.Hub.Storage.LiteDB.Migration.DataMigration
{
    public class MigrateBaselineStatusModel : MigrateData<Core.Model.BaselineStatusModel>
    {
        private readonly ILogger<MigrateBaselineStatusModel> logger;

        public MigrateBaselineStatusModel(IDbContext dbContext, ILogger<MigrateBaselineStatusModel> logger) : base(dbContext)
        {
            Enforce.NotNull(logger, nameof(logger));
            this.logger = logger;
        }

        /// <summary>
        /// Condition: Rows are greater than 0 - to confirm table is not empty.
        /// Requirement: Verify the unique baselines is not equal to existing rows - to confirm it's duplicated.
        /// </summary>
        /// <returns></returns>
        public override bool IsMigrationRequired()
        {
            try
            {
                ILiteCollection<BsonDocument> rep = Get();
                // Counts the distinct BaselineId groups. For example, five rows covering three
                // baselines give dtCount 3 against a row count of 5, so migration is required.
                int dtCount = GetDataSetFromTable<Entities.BaselineStatusModel>().FindAll().GroupBy(b => b.BaselineId).Count();
                logger.LogInformation("Baselines - Existing row count: {ExistingRows}, Unique Baselines : {uniqueBaselines} ",
                    rep.Count(), dtCount);
                // An empty collection returns false, because the row count must be above zero.
                return rep.Count() > 0 && rep.Count() != dtCount;
            }
            catch (Exception e)
            {
                logger.LogError(e, nameof(MigrateBaselineStatusModel));
            }
            // When the check throws, the error is logged and migration is treated as required.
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
                    // ToList keeps the rows in memory because the list is filtered once per
                    // distinct BaselineId in the loop below.
                    var allDocs = GetDataSet<Entities.BaselineStatusModel>().FindAll().ToList();
                    var distinctBaselines = allDocs.Select(x => x.BaselineId).Distinct();
                    var toInsert = new List<Core.Model.BaselineStatusModel>();

                    foreach (var baselineId in distinctBaselines)
                    {
                        var itemsForAParticularBaseline = allDocs.Where(x => x.BaselineId == baselineId);
                        if (itemsForAParticularBaseline != null)
                        {
                            var item = GetValidBaselineToPersist(itemsForAParticularBaseline);
                            // A baseline whose rows all have Failed status yields null and is left
                            // out of the new table.
                            if (item != null)
                            {
                                toInsert.Add(item);
                            }
                        }
                    }

                    logger.LogInformation("Inserting data {noOfRecords}", toInsert.Count);
                    // Registers Id as the document key with auto id on the global BsonMapper
                    // before the insert maps the survivors. Being global, this mapping applies to
                    // every later use of this type in the process.
                    global::LiteDB.BsonMapper.Global.Entity<Core.Model.BaselineStatusModel>().Id(oid => oid.Id, true);
                    var result = await InsertAllAsync(toInsert).ConfigureAwait(false);
                    logger.LogInformation("Data inserted {noOfRecords}", result);
                    logger.LogInformation("Dropping table {success}", DropTable());
                    return true;
                }
            }
            catch (Exception e)
            {
                logger.LogError(e, nameof(MigrateBaselineStatusModel));
                logger.LogInformation("Reverting table {success}", RevertTable());
            }
            return false;
        }

        /// <summary>
        /// Chooses the row to keep for one baseline. Failed rows are removed, Applied rows sort
        /// ahead of all others and ties go to the lowest Id. For example, rows Id 4 Failed, Id 7
        /// with another status and Id 9 Applied keep Id 9; without the Applied row, Id 7 would be
        /// kept. Returns null for an empty input or when every row is Failed.
        /// </summary>
        private Core.Model.BaselineStatusModel GetValidBaselineToPersist(IEnumerable<Entities.BaselineStatusModel> baselineStatusModels)
        {
            if (baselineStatusModels.Any())
            {
                var data = baselineStatusModels.Where(x => x.Status != Status.Failed).OrderByDescending(x => x.Status == Status.Applied).ThenBy(x => x.Id).ToList();
                if (data.Count != 0)
                {
                    Entities.BaselineStatusModel bs = data[0];
                    logger.LogDebug("Found {numberOfRecords} for {uuid}. {ids}", data.Count, bs.BaselineId, string.Join(",", data.Select(x => x.Id)));
                    // The chosen row's fields are copied one by one into the current model,
                    // including its original Id.
                    Core.Model.BaselineStatusModel item = new Core.Model.BaselineStatusModel()
                    {
                        Id = bs.Id,
                        BaselineId = bs.BaselineId,
                        BaselineName = bs.BaselineName,
                        BaselineHash = bs.BaselineHash,
                        BaselineType = bs.BaselineType,
                        BaselineVersion = bs.BaselineVersion,
                        ComplianceStatus = bs.ComplianceStatus,
                        ErrorCode = bs.ErrorCode,
                        ErrorMessage = bs.ErrorMessage,
                        HashType = bs.HashType,
                        LastAppliedDate = bs.LastAppliedDate,
                        LastReappliedDate = bs.LastReappliedDate,
                        RanLastBaselineSampleRan = bs.RanLastBaselineSampleRan,
                        RetryCount = bs.RetryCount,
                        ServerStatus = bs.ServerStatus,
                        Status = bs.Status,
                        InstalledInUserSession = bs.InstalledInUserSession,
                        ComplianceCheckedInUserSession = bs.ComplianceCheckedInUserSession,
                        ReappliedInUserSession = bs.ReappliedInUserSession,
                        HasMachinePolicies = bs.HasMachinePolicies,
                        HasUserPolicies = bs.HasUserPolicies,
                        HasPrerequisiteFailures = bs.HasPrerequisiteFailures,
                        PrerequisiteFailureModel = bs.PrerequisiteFailureModel,
                        UserSessionInstalledVersion = bs.UserSessionInstalledVersion,
                        CreatedOn = bs.CreatedOn
                    };

                    logger.LogInformation("Inserting row with {id}, {name}", bs.Id, bs.BaselineName);
                    return item;
                }
            }
            return null;
        }
    }
}
