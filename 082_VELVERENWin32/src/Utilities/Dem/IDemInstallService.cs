/*
 * Declares one awaitable operation that ensures DEM is installed.
 */
using System.Threading.Tasks;

namespace VELVEREN.Win32.Utilities.Dem
{
    public interface IDemInstallService
    {
        Task EnsureInstalledAsync();
    }
}
