/*
 * Stores the latest sent time and hash for each sample type. The single save looks up the first
 * record with the same SampleType and overwrites only those two fields, or inserts the incoming
 * model when none exists. The batch save upserts as given, without that lookup. Every method opens
 * its own storage context and disposes it in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Core.Model;
using Core.Provider;
using Storage.Contexts;

namespace Provider.LiteDB
{
    /// <summary>
    /// Used to save/get latest Sample (compliance) information
    /// </summary>
    public class SampleSchedulerProvider : ISampleSchedulerProvider
    {
        /// <summary>
        /// Factory for the storage contexts opened by each call.
        /// </summary>
        private readonly IDbContext dbContext;

        public SampleSchedulerProvider(IDbContext dbContext)
        {
            this.dbContext = dbContext;
        }

        public async Task<bool> SaveSampleScheduleAsync(SampleSchedulerModel sampleSchedulerModel)
        {
            var storageContext = this.dbContext.GetAsyncStorageContext();
            try
            {
                // If several records share a SampleType, only the first one returned is updated.
                var sampleSchedulerModelFromDb = (await storageContext.SampleScheduleRepository
                        .GetManyAsync(b => b.SampleType == sampleSchedulerModel.SampleType))
                    .FirstOrDefault();

                // For an existing record, only LastSentTime and SampleHash are copied; any other
                // fields on the incoming model are ignored.
                if (sampleSchedulerModelFromDb != null)
                {
                    //Update existing ScheduleModel 
                    sampleSchedulerModelFromDb.LastSentTime = sampleSchedulerModel.LastSentTime;
                    sampleSchedulerModelFromDb.SampleHash = sampleSchedulerModel.SampleHash;
                }
                else
                {
                    //Insert a new ScheduleModel
                    sampleSchedulerModelFromDb = sampleSchedulerModel;
                }

                // The repository's upsert result is returned unchanged, and the same call serves
                // both the update and the insert case.
                return await storageContext.SampleScheduleRepository.UpsertAsync(sampleSchedulerModelFromDb);
            }
            finally
            {
                storageContext?.Dispose();
            }
        }

        public async Task<bool> SaveSampleScheduleAsync(IList<SampleSchedulerModel> sampleSchedulerModels)
        {
            var storageContext = this.dbContext.GetAsyncStorageContext();
            try
            {
                // Models are upserted as given, without merging into existing records by
                // SampleType. Any non-negative row count, zero included, counts as success.
                var rowCount = await storageContext.SampleScheduleRepository.UpsertManyAsync(sampleSchedulerModels);
                return rowCount >= 0;
            }
            finally
            {
                storageContext?.Dispose();
            }
        }

        public async Task<SampleSchedulerModel> GetSampleScheduleAsync(string sampleType)
        {
            var storageContext = this.dbContext.GetAsyncStorageContext();
            try
            {
                // Returns null when no record has this SampleType, and the first match when
                // several do.
                return (await storageContext.SampleScheduleRepository.GetManyAsync(sampleScheduler => sampleScheduler.SampleType == sampleType)).FirstOrDefault();
            }
            finally
            {
                storageContext?.Dispose();
            }
        }

        public async Task<SampleSchedulerModel[]> GetAllSampleScheduleAsync()
        {
            var storageContext = this.dbContext.GetAsyncStorageContext();
            try
            {
                return (await storageContext.SampleScheduleRepository.GetAllAsync()).ToArray();
            }
            finally
            {
                storageContext?.Dispose();
            }
        }
    }
}
