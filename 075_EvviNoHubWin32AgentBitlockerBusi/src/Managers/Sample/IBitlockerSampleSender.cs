using System.Collections.Generic;
using System.Threading.Tasks;
using VELVEREN.Win32.Agent.Entity;

namespace EvviNo.Hub.Win32Agent.Bitlocker.Business.Managers.Sample
{
    /// <summary>
    /// To get, post and validate the bitlocker inventory sample to the end-point.
    /// </summary>
    public interface IBitlockerSampleSender
    {
        /// <summary>
        /// To the get the inventory bitlocker sample format to device management.
        /// </summary>
        /// <param name="sampleType">The type of sample</param>
        /// <returns>The bitlocker sample detail, if needs to be sent this sample to VMCentral.</returns>
        Task<byte[]> GetBitLockerSampleMessageAsync(SampleType sampleType);

        /// <summary>
        /// To post the bitlocker inventory to VMCentral.
        /// </summary>
        /// <param name="bitLockerRecoverySample">The sample to send.</param>
        /// <param name="encryptionEndPoint">The encryption endpoint</param>
        /// <param name="isRetryRequired">The settings that if it is a retry</param>
        /// <returns>The Response from VMCentral.</returns>
        Task<byte[]> PostBitlockerSampleAsync(byte[] bitLockerRecoverySample,
        string encryptionEndPoint = null, bool isRetryRequired = false);

        /// <summary>
        /// To validate the post reponse.
        /// </summary>
        /// <param name="responseBytes">The bitlocker response message from VMCentral</param>
        /// <returns>Flag to specify, whether the encryption is success or failure.
        /// if failure, then collection of issues.
        /// if success then null.</returns>
        Task<(bool isValid, ICollection<string> protectors)> ValidateSampleResponseAsync(byte[] responseBytes);
    }
}
