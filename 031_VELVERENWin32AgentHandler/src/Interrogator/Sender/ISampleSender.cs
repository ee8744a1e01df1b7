using VELVEREN.Win32.Agent.Entity;

using System.Threading.Tasks;

namespace VELVEREN.Win32.AgentHandler.Interrogator.Sender
{
    /// <summary>
    /// Sends samples over the server URL taken from the request.
    /// </summary>
    public interface ISampleSender
    {
        /// <summary>
        /// Sends a sample result as requested through the Hub's URL.
        /// </summary>
        Task<(bool isSuccessful, string sampleHash)> SendSampleAsync(SampleType sampleType, object sampleJobObject);

        /// <summary>
        /// Sends a sample result as requested through the Hub's URL.
        /// </summary>
        Task<bool> SendSampleAsync(SampleType sampleType);

        /// <summary>
        /// Sends the encryption recovery key sample.
        /// </summary>
        Task<bool> SendBitLockerRecoverySampleAsync();
    }
}
