using LiteDB;

namespace EvviNo.IntelligentHub.Storage.LiteDb.Migrations
{
    /// <summary>
    /// Interface for Database Migrations.
    /// </summary>
    internal interface IMigrateDatabase
    {
        /// <summary>
        /// Gets the database version.
        /// </summary>
        int DbVersion { get; }

        /// <summary>
        /// Processes the migration.
        /// </summary>
        /// <param name="db">The currently live database.</param>
        void ProcessMigration(LiteDatabase db);
    }
}
