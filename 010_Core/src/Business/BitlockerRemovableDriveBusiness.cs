using Core.Model;
using Core.Provider;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Core.Business
{
    /// <summary>
    /// Removable drive protectors are kept apart from fixed-drive ones and are keyed by volume
    /// identifier.
    /// </summary>
    public class BitlockerRemovableDriveBusiness : IBitlockerRemovableDriveBusiness
    {
        private readonly IBitlockerRemovableDriveProvider provider;

        public BitlockerRemovableDriveBusiness(IBitlockerRemovableDriveProvider provider)
        {
            this.provider = provider;
        }

        /// <summary>
        /// Method to save the Bitlocker removable drive Protectors into DSM
        /// </summary>
        /// <param name="bitlockerProtector"></param>
        /// <returns></returns>
        public async Task<bool> SaveBitLockerRemovableDriveProtectorAsync(BitlockerRemovableDriveModel bitlockerProtector)
        {
            return await provider.SaveBitLockerRemovableDriveProtectorAsync(bitlockerProtector);
        }

        /// <summary>
        /// Method to get the Bitlocker removable drive Protectors from DSM
        /// </summary>
        /// <param name="volumeIdentfier"></param>
        /// <returns></returns>
        public async Task<List<BitlockerRemovableDriveModel>> GetBitLockerProtectorModelAsync(string volumeIdentfier)
        {
            // The public name differs from the provider method it calls; both return the
            // protectors of one removable volume.
            return await provider.GetBitLockerRemovableDriveModelAsync(volumeIdentfier);
        }

        public async Task<List<BitlockerRemovableDriveModel>> GetAllBitLockerRemovableDrivesAsync()
        {
            return await provider.GetAllBitLockerRemovableDrivesAsync();
        }

        /// <summary>
        /// Method to delete all the Bitlocker removable drive Protector from
        /// </summary>
        /// <param name="volumeIdentifier"></param>
        /// <returns></returns>
        public async Task<bool> DeleteAllBitLockerRemovableDriveModelAsync(string volumeIdentifier)
        {
            // Removes every protector stored for the volume, not a single one.
            return await provider.DeleteAllBitLockerRemovableDriveModelAsync(volumeIdentifier);
        }
    }
}
