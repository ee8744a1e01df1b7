namespace EvviNo.WUA.DeviceSensor.Business.Interfaces
{
    /// <summary>
    /// Defines a service for sending device samples to a remote endpoint asynchronously.
    /// </summary>
    public interface IDeviceSampleSender
    {
        /// <summary>
        /// Sends a device sensor sample asynchronously.
        /// </summary>
        /// <param name="userSid">The user SID for which the samples are sent.</param>
        /// <returns>A task representing the asynchronous send operation.</returns>
        Task SendSampleAsync(string userSid);
    }
}
