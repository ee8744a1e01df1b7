using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace EvviNo.Hub.Win32Agent.Bitlocker.Business.Helper
{
    /// <summary>
    /// Contract for Surk related method providers
    /// </summary>
    public interface ISurkHelper
    {
        /// <summary>
        /// Is SURK enabled
        /// </summary>
        /// <returns>True ; Otherwise, false</returns>
        /// <remarks> This will fetch in cached mode as this does not change frequently </remarks>
        Task<bool> IsSurkEnabledAsync();

        /// <summary>
        /// Can proceed with SURK
        /// </summary>
        /// <param name="protectorId">Protector Id</param>
        /// <returns>True ; Otherwise, false</returns>
        Task<bool> CanProceedWithSurkAsync(string protectorId);

        /// <summary>
        /// Add Protectors For Surk 
        /// </summary>
        /// <param name="usedProtectorId">Used Protector Id</param>
        /// <returns>True ; Otherwise, false</returns>
        Task<bool> AddProtectorsForSurkAsync(string driveLetter, string usedProtectorId, DateTimeOffset eventCreationTime);

        /// <summary>
        /// Delete Recovery Keys in Client Manager
        /// </summary>
        /// <param name="serverKeyProtectors">Protector Ids on server</param>
        /// <returns>True ; Otherwise, false</returns>
        Task<bool> DeleteRecoveryKeysAsync(IEnumerable<string> serverKeyProtectors);

        /// <summary>
        /// Check for Pending Surk Keys
        /// </summary>
        /// <returns>True ; Otherwise, false</returns>
        Task<bool> CheckForPendingSurkKeysAsync();

        /// <summary>
        /// This method is to get drive letter by protector id
        /// </summary>
        public string GetDriveLetterFromVolumeByProtectorID(string protectorID);
    }
}
