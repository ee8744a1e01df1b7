using System.Threading.Tasks;
using VELVEREN.Win32.Utilities.GenericHelper;

namespace VELVEREN.Win32.Unified.Helper
{
    public interface IBiosPasswordHelper
    {
        Task<bool> ForceBiosPasswordResetAsync();

        Task<bool> HasBiosPasswordBeenUsedAsync();

        Task UpdateSavedValueAsync();

        bool TPMAvailable();

        Task<string> GetPasswordAsync();

        Task<bool> SetPasswordAsync(string attributeValue);
    }
}
