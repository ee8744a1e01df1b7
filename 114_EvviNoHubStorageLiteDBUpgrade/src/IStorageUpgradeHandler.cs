/*
 * Runs the storage upgrade and reports migration status, both as asynchronous booleans.
 */
using System.Threading.Tasks;

namespace EvviNo.Hub.Storage.LiteDB.Upgrade
{
    public interface IStorageUpgradeHandler
    {
        Task<bool> HandleStorageUpgradeAsync();

        Task<bool> DataMigratedAsync();
    }
}
