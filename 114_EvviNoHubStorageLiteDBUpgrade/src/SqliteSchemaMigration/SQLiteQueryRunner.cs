/*
 * Runs a single SQL statement against the SQLite database given by the helper's connection string.
 * It opens a fresh connection for each call and always closes it afterwards. Any exception is
 * logged with the query text and turned into a false return instead of being rethrown, so the
 * caller decides whether to continue.
 */
using VELVEREN.Win32.Utilities.GenericHelper;
using System;
using System.Data.SQLite;
using Microsoft.Extensions.Logging;
using Provider.SqlLite;

namespace EvviNo.Hub.Storage.LiteDB.Upgrade.SqliteSchemaMigration
{
    public class SQLiteQueryRunner : ISQLiteQueryRunner
    {
        private readonly IHelper helper;
        private readonly ILogger<SQLiteQueryRunner> logger;

        public SQLiteQueryRunner(IHelper helper, ILogger<SQLiteQueryRunner> logger)
        {
            this.helper = helper;
            this.logger = logger;
        }

        public bool RunSqliteQuery(string query)
        {
            SQLiteConnection connection = null;
            try
            {
                connection = new SQLiteConnection(helper.ConnectionString);
                connection.Open();
                using (SQLiteCommand command = new SQLiteCommand(query, connection))
                {
                    command.ExecuteNonQuery();
                    return true;
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed to run migration SQLite query : {query}", query);
            }
            finally
            {
                // Runs after the success return as well as after a failure; the null checks cover
                // the case where the connection constructor threw before assignment.
                connection?.Close();
                connection?.Dispose();
            }

            return false;
        }
    }
}
