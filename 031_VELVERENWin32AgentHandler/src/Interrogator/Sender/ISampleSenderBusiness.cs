using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.Agent.Entity.Sample;

using System.Collections.Generic;
using System.Threading.Tasks;

namespace VELVEREN.Win32.AgentHandler.Interrogator.Sender
{
    /// <summary>
    /// Prepares sample messages and checks the local profile state they depend on.
    /// </summary>
    public interface ISampleSenderBusiness
    {
        /// <summary>
        /// Message bytes and token kept between building and sending a message.
        /// </summary>
        byte[] ReadyMessageBytes { get; set; }

        byte[] ReadyMessageToken { get; set; }

        /// <summary>
        /// The OEM update profile must exist before vendor update samples are sent.
        /// </summary>
        Task<bool> CheckIfOemUpdateProfileExistsInDatabaseAsync();

        /// <summary>
        /// Checks if a given profile UGUID needed for a certain sample task exists in the profile table.
        /// </summary>
        Task<bool> CheckIfProfileExistsInDatabaseAsync(string profileIdentifier);

        /// <summary>
        /// Gets the device UDID.
        /// </summary>
        Task<byte[]> GetDeviceUdidAsync();

        /// <summary>
        /// Builds the message from one handler, with header bytes in front.
        /// </summary>
        Task<SampleResponseEntity> GetSampleMessageWithHeaderBytesAsync(IInterrogatorSample sampleHandler, SampleType sampleType);

        /// <summary>
        /// Builds one message from several handlers for the same sample type.
        /// </summary>
        Task<SampleResponseEntity> GetSampleMessageWithHeaderBytesAsync(List<IInterrogatorSample> sampleHandlerList, SampleType sampleType,
            object sampleJobObject = null);

        /// <summary>
        /// Lets callers hold off sending while a credential profile is still being installed.
        /// </summary>
        Task<bool> IsCredentialProfileInProgressAsync();
    }
}
