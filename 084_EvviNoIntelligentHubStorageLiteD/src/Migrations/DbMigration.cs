using LiteDB;

namespace EvviNo.IntelligentHub.Storage.LiteDb.Migrations
{
    /// <summary>
    /// Handles rebuilding the db for schema changes
    /// </summary>
    internal static class DbMigration
    {
        /// <summary>
        /// Migrates the database to the latest version, based on the UserVersion.
        /// </summary>
        /// <param name="db">The database.</param>
        /// <param name="dbVersion">The most current version we need to hit.</param>
        public static void Migrate(LiteDatabase db, int dbVersion)
        {
            while (db.UserVersion < dbVersion)
            {
                // Each migration must raise UserVersion. If no migration matches, null is returned
                // and UserVersion never changes, so the loop never ends.
                GetMigration(db.UserVersion)?.ProcessMigration(db);
            }
        }

        private static IMigrateDatabase? GetMigration(int userVersion)
        {
            // Any version below 1, including the 0 of a new database, uses the version 1 step.
            if (userVersion < 1)
            {
                return new MigrateDatabaseVersion1();
            }

            return null;
        }
    }
}
