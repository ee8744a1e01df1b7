/*
 * Declares creating the BITS proxy registry key and asynchronously copying a SID's internet
 * settings.
 */
namespace VELVEREN.Win32.Utilities.Bitsadmin
{
    using System.Threading.Tasks;

    public interface IPerformBitsRegistryOperation
    {
        void CreateRegistryKeyForBitsAdminProxy();

        Task<bool?> CopyINetSettingsAsync(string sid);
    }
}
