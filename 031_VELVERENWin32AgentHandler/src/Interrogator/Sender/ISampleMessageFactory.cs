using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.Agent.Entity.Sample;

using System.Threading.Tasks;

namespace VELVEREN.Win32.AgentHandler.Interrogator.Sender
{
    /// <summary>
    /// Creates sample messages by type.
    /// </summary>
    public interface ISampleMessageFactory
    {
        /// <summary>
        /// This methods returns the Sample message created given the sample type, and the sample information requested.
        /// </summary>
        /// <param name="sampleType">The Sample type to be collected</param>
        /// <param name="sampleJobObject">The sample job object that contains additional information about the sampling process</param>
        Task<SampleResponseEntity> GetSampleMessageAsync(SampleType sampleType, object sampleJobObject = null);
    }
}
