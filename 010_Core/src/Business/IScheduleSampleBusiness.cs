/*
 * Business-layer contract for sample schedules: save one, list all, and fetch the entry for one
 * sample type.
 */
using System.Threading.Tasks;
using Core.Model;

namespace Core.Business
{
    public interface IScheduleSampleBusiness
    {
        Task<bool> SaveSampleScheduleAsync(SampleSchedulerModel sampleSchedule);

        Task<SampleSchedulerModel[]> GetAllSampleScheduleAsync();

        Task<SampleSchedulerModel> GetLastSampleSentTimeAsync(string sampleType);
    }
}
