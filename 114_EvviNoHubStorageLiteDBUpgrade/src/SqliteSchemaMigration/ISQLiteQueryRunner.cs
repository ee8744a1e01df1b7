/*
 * Contract for running a single SQLite query and returning a boolean result.
 */
namespace EvviNo.Hub.Storage.LiteDB.Upgrade.SqliteSchemaMigration
{
    public interface ISQLiteQueryRunner
    {

        bool RunSqliteQuery(string query);
    }
}
