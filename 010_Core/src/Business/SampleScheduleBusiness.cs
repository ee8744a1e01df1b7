/*
 * Implements IScheduleSampleBusiness by handing each call straight to the injected
 * ISampleSchedulerProvider and awaiting its result, with no checks or caching of its own.
 */
using Core.Model;
using Core.Provider;
using System;
using System.Threading.Tasks;

namespace Core.Business
{
    public class SampleScheduleBusiness : IScheduleSampleBusiness
    {
        private readonly ISampleSchedulerProvider sampleScheduleProvider;

        public SampleScheduleBusiness(ISampleSchedulerProvider sampleScheduleProvider)
        {
            this.sampleScheduleProvider = sampleScheduleProvider;
        }

        public async Task<bool> SaveSampleScheduleAsync(SampleSchedulerModel sampleSchedule)
        {
            return await this.sampleScheduleProvider.SaveSampleScheduleAsync(sampleSchedule);
        }

        public async Task<SampleSchedulerModel[]> GetAllSampleScheduleAsync()
        {
            return await this.sampleScheduleProvider.GetAllSampleScheduleAsync();
        }

        /// <summary>
        /// Fetches the schedule entry for the sample type; the caller reads the last sent time from
        /// the returned model, and a null result from the provider passes through unchanged.
        /// </summary>
        public async Task<SampleSchedulerModel> GetLastSampleSentTimeAsync(string sampleType)
        {
            return await this.sampleScheduleProvider.GetSampleScheduleAsync(sampleType);
        }
    }
}
