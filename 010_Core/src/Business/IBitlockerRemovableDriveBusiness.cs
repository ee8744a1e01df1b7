/*
 * Business-layer contract for BitLocker removable drive protector records, which can be read or
 * deleted per volume identifier, listed in full, or saved one at a time.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Core.Model;

namespace Core.Business
{
    public interface IBitlockerRemovableDriveBusiness
    {
        Task<List<BitlockerRemovableDriveModel>> GetBitLockerProtectorModelAsync(string volumeIdentfier);
        Task<List<BitlockerRemovableDriveModel>> GetAllBitLockerRemovableDrivesAsync();
        Task<bool> SaveBitLockerRemovableDriveProtectorAsync(BitlockerRemovableDriveModel bitlockerProtector);
        Task<bool> DeleteAllBitLockerRemovableDriveModelAsync(string volumeIdentifier);
    }
}
