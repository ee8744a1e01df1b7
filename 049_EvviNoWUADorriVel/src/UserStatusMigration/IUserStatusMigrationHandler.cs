/*
 * Contract for an asynchronous user status migration that receives a
 * UserStatusMigrationHandler.UnSubscribeTimer argument.
 */
using System.Collections.Concurrent;
using System.Threading.Tasks;

namespace EvviNo.WUA.DorriVel.UserStatusMigration
{
    public interface IUserStatusMigrationHandler
    {
        Task PerformMigrationAsync(UserStatusMigrationHandler.UnSubscribeTimer removeSubscription);
    }
}
