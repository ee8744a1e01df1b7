/*
 * Business-layer contract for stored BitLocker protector records: save one, list those in a given
 * BitlockerProtectorStatus, and remove one by id or all of them.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Core.Model;

namespace Core.Business
{
    public interface IBitLockerProtectorBusiness
    {
        Task<bool> SaveBitLockerProtectorAsync(BitLockerProtectorModel bitlockerProtector);
        Task<List<BitLockerProtectorModel>> GetBitLockerProtectorModelAsync(BitlockerProtectorStatus bitlockerProtectorStatus);
        Task<bool> RemoveProtectorForIdAsync(string id);
        Task<bool> RemoveAllProtectorsAsync();
    }
}
