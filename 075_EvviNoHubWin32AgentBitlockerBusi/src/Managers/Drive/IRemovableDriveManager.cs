using System.Threading.Tasks;

namespace EvviNo.Hub.Win32Agent.Bitlocker.Business.Managers.Drive
{
    /// <summary>
    /// To manage the removable drives for status, encryption and send sample
    /// </summary>
    public interface IRemovableDriveManager
    {
        /// <summary>
        /// Section for caching removable drive status and its recovery key
        /// </summary>
        /// <returns>Boolean</returns>
        Task<bool> SaveRemovableDriveInfoToDbAsync();

        /// <summary>
        /// Send sample is used to upload the inventory to VMCentral.
        /// </summary>
        /// <returns>Task</returns>
        Task<bool> SendAndValidateRemovableDriveSampleAsync();

        /// <summary>
        /// Add removable drive to encrypt queue.
        /// </summary>
        /// <param name="driveName">The drivename</param>
        Task AddToEncryptQueueAsync(string driveName);
    }
}
