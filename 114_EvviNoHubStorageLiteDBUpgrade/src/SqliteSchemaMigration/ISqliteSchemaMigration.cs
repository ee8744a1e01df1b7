/*
 * Contract for migrating the SQLite schema and reporting the outcome as a boolean.
 */
namespace EvviNo.Hub.Storage.LiteDB.Upgrade.SqliteSchemaMigration
{
    public interface ISqliteSchemaMigration
    {
        bool MigrateSQLiteSchema();
    }
}
