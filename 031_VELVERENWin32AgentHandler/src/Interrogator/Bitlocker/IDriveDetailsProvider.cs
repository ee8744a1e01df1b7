/*
 * Declares read access to encryptable volumes, fixed and removable drive details, suspension
 * status and a drive-letter lookup by protector identifier.
 */
namespace VELVEREN.Win32.AgentHandler.Interrogator.Bitlocker
{
    using System.Collections.Generic;
    using System.Threading.Tasks;

    using LanvaRen.UEM.SamplesDataModel.BitLocker;

    using Core.Model;

    using EvviNo.Hub.Device.Management.Models;

    public interface IDriveDetailsProvider
    {
        ICollection<IEncryptableVolume> GetEncryptableVolumes();

        Task<IEnumerable<BitlockerDriveDetail>> GetDriveDetailsAsync();

        IEnumerable<BitlockerRemovableDriveModel> GetRemovableDriveDetails();

        /// <summary>
        /// Removable drive details come in two shapes: models read synchronously, and detail
        /// records read asynchronously from a database.
        /// </summary>
        Task<IEnumerable<BitlockerRemovableDriveDetail>> GetRemovableDriveDetailsFromDBAsync();

        Task<SuspendedStatusType> GetSuspendedStatusTypeAsync();

        string GetDriveLetterFromVolumeByProtectorID(string protectorID);
    }
}
