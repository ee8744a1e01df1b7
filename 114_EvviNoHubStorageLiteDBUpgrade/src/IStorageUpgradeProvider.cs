/*
 * Contract for one storage upgrade step, run asynchronously without a result.
 */
using System.Threading.Tasks;

namespace EvviNo.Hub.Storage.LiteDB.Upgrade
{
    public interface IStorageUpgradeProvider
    {
        Task UpgradeAsync();
    }
}
