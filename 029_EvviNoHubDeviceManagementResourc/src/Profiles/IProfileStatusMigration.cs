using System.Threading.Tasks;

namespace EvviNo.Hub.DeviceManagementResources.Profiles
{
    /// <summary>
    /// Migrates the status of native profiles and rehydrates it when needed.
    /// </summary>
    public interface IProfileStatusMigration
    {
        Task<bool> PerformProfileStatusMigrationAsync(string userSid);

        Task<bool> RehydrateNativeProfileStatusAsync();
    }
}
