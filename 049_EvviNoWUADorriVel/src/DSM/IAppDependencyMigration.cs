/*
 * Declares one asynchronous, parameterless operation, SyncAppDependenciesAsync.
 */
using System.Threading.Tasks;

namespace EvviNo.WUA.DorriVel.DSM
{
    public interface IAppDependencyMigration
    {
        Task SyncAppDependenciesAsync();
    }
}
