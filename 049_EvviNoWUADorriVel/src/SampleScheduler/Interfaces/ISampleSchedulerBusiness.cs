/*
 * Contract for sending, scheduling and unscheduling samples, where sending and saving take a
 * SampleType.
 */
using System.Threading.Tasks;
using VELVEREN.Win32.Agent.Entity;

namespace EvviNo.WUA.DorriVel.SampleScheduler.Interfaces
{
    public interface ISampleSchedulerBusiness
    {
        Task SendSampleV2Async(SampleType sampleType);
        /// <summary>
        /// Callers may omit processNow, which then defaults to false.
        /// </summary>
        Task<bool> ScheduleAllSamplesAsync(bool processNow = false);
        void UnscheduleAllSamples();
        Task SendAndSaveSampleScheduleAsync(SampleType sample);
    }
}
