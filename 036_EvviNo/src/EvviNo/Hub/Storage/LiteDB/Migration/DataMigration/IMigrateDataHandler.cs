namespace EvviNo.Hub.Storage.LiteDB.Migration.DataMigration
{
    using System.Threading.Tasks;

    /// <summary>
    /// A migration handler interface to migration db data.
    /// </summary>
    public interface IMigrateDataHandler
    {
        /// <summary>
        /// Method to migration db data.
        /// </summary>
        /// <returns>True when migration successful</returns>
        Task<bool> MigrateAsync();
    }
}
