using VELVEREN.Win32.Agent.Entity;
using System.Threading.Tasks;

namespace VELVEREN.Win32.AgentHandler.Interrogator.Sender
{
    /// <summary>
    /// Second sending path, taking only a sample type.
    /// </summary>
    public interface ISampleSenderV2
    {
        /// <summary>
        /// Sends a sample result as requested through the Hub's URL.
        /// </summary>
        Task<bool> SendSampleAsync(SampleType sampleType);
    }
}
