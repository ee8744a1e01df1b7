using System.Collections.Generic;
using System.Threading.Tasks;
using EvviNo.Hub.Device.Management.Models;

namespace EvviNo.Hub.Win32Agent.Bitlocker.Business.Managers.Sample
{
    /// <summary>
    /// Manages the sending of samples to the end-point.
    /// </summary>
    public interface ISampleManager
    {
        /// <summary>
        /// To send and validate the bitlocker sample.
        /// </summary>
        /// <returns>true or false, as per the success of the transaction.</returns>
        Task<(bool success, ICollection<string> protectors)> SendAndValidateSampleAsync(bool isProfileEnhanced);

        /// <summary>
        /// Handles the sample send failure for persisting the sample and recovery key to db in case the sample post/validation fails
        /// </summary>
        /// <param name="protectorCollection">Volume id and Recovery Key List</param>
        /// <returns>A Task</returns>
        Task HandleSampleSendFailureAsync(Dictionary<IEncryptableVolume, string> protectorCollection);

        /// <summary>
        /// To monitor the Bitlocker Sample Event.
        /// </summary>
        void MonitorBitlockerSampleEvent();

        /// <summary>
        /// To Monitor the Bitlocker To Go Prompt Event for Suspend
        /// </summary>
        public Task MonitorBitlockerToGoPromptEventAsync();
    }
}
