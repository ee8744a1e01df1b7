namespace EvviNo.Hub.Storage.LiteDB.Migration.DataMigration
{
    using System.Threading.Tasks;

    /// <summary>
    /// A migration interface to migrate data.
    /// </summary>
    public interface IMigrateData
    {
        /// <summary>
        /// Method to identify if data migration has to be performed
        /// </summary>
        /// <returns>True when migration required</returns>
        bool IsMigrationRequired();

        /// <summary>
        /// Method to perform data migration
        /// </summary>
        /// <returns>True when migration successful</returns>
        Task<bool> MigrateAsync();
    }
}
