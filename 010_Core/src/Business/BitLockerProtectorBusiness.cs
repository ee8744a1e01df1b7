/*
 * Forwards BitLocker protector saves, status-filtered lookups and removals to the injected
 * provider, adding no logic of its own; each method awaits the provider call and returns its
 * result unchanged.
 */
using Core.Model;
using Core.Provider;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Core.Business
{
    public class BitLockerProtectorBusiness : IBitLockerProtectorBusiness
    {
        /// <summary>
        /// Sole dependency, set once in the constructor, so every method fails with a
        /// NullReferenceException if null was injected.
        /// </summary>
        private readonly IBitLockerProtectorProvider bitLockerProtectorProvider;

        public BitLockerProtectorBusiness(IBitLockerProtectorProvider bitLockerProtectorProvider)
        {
            this.bitLockerProtectorProvider = bitLockerProtectorProvider;
        }

        /// <summary>
        /// Method to save the Bitlocker Protectors into DSM
        /// </summary>
        /// <param name="bitlockerProtector"></param>
        /// <returns></returns>
        public async Task<bool> SaveBitLockerProtectorAsync(BitLockerProtectorModel bitlockerProtector)
        {
            return await bitLockerProtectorProvider.SaveBitLockerProtectorAsync(bitlockerProtector);
        }

        /// <summary>
        /// Filtering by status is done entirely by the provider; this layer passes the enum value
        /// through as given.
        /// </summary>
        public async Task<List<BitLockerProtectorModel>> GetBitLockerProtectorModelAsync(BitlockerProtectorStatus bitlockerProtectorStatus)
        {
            return await bitLockerProtectorProvider.GetBitLockerProtectorModelAsync(bitlockerProtectorStatus);
        }

        public async Task<bool> RemoveProtectorForIdAsync(string id)
        {
            return await bitLockerProtectorProvider.RemoveProtectorForIdAsync(id);
        }

        public async Task<bool> RemoveAllProtectorsAsync()
        {
            return await bitLockerProtectorProvider.RemoveAllProtectorsAsync();
        }
    }
}
