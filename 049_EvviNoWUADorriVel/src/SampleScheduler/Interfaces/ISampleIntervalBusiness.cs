/*
 * Contract that asynchronously supplies an integer sample interval for a given SampleType.
 */
using System.Threading.Tasks;
using VELVEREN.Win32.Agent.Entity;


namespace EvviNo.WUA.DorriVel.SampleScheduler.Interfaces;

public interface ISampleIntervalBusiness
{
    Task<int> GetSampleIntervalAsync(SampleType sampleType);
}
