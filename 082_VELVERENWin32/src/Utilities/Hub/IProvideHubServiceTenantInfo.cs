/*
 * Async tenant queries: the tenant URL read from the database, and two configuration checks that
 * return bool.
 */
using System.Threading.Tasks;

namespace VELVEREN.Win32.Utilities.Hub
{
    public interface IProvideHubServiceTenantInfo
    {
        Task<string> GetTenantUrlFromDBAsync();

        Task<bool> IsVidmConfiguredAsync();

        Task<bool> IsGreenboxCatalogEnabledAsync();
    }
}
