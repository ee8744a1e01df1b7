/*
 * Picks an ISample implementation to send for a given sample type.
 */
using VELVEREN.Win32.Agent.Entity;

namespace VELVEREN.Win32.Utilities.Samples
{
    public interface ISampleFactory
    {
        ISample GetSampleInstance(SampleType sampleType);
    }
}
