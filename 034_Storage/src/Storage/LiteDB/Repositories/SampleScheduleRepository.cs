/*
 * Keeps sample schedules in a LiteDB collection keyed by SampleType.
 */
using Core.Model;
using LiteDB;
using LiteDB.Async;

namespace Storage.LiteDB.Repositories
{
    public class SampleScheduleRepository : GenericRepositoryAsync<SampleSchedulerModel>, ISampleScheduleRepository
    {
        static SampleScheduleRepository()
        {
            // Runs once before first use and makes SampleType the document id, so each sample type
            // holds at most one schedule.
            BsonMapper.Global.Entity<SampleSchedulerModel>().Id(oid => oid.SampleType, true);
        }
        public SampleScheduleRepository(ILiteDatabaseAsync db) : base(db)
        {
        }
    }
}
