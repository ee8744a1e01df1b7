/*
 * Brings a LiteDB database up to a target UserVersion, with synchronous and async variants that
 * share the same logic. Migrate repeatedly asks GetMigration for the step that matches the current
 * version and runs it. Each step sets UserVersion, which advances the loop.
 */
using LiteDB;
using LiteDB.Async;

namespace Provider.LiteDB
{
    public class DbMigration
    {
        public void Migrate(ILiteDatabase db, int dbVersion)
        {
            while (db.UserVersion < dbVersion)
            {
                GetMigration(db.UserVersion)?.ProcessMigration(db);
            }
        }
        private IMigrateDatabase GetMigration(int userVersion)
        {
            // Any version below 1, including 0 for a new file, maps to the step that sets
            // UserVersion to 1. For example, Migrate(db, 1) on a version 0 database runs one step.
            if (userVersion < 1)
            {
                return new MigrateDatabaseVersion1();
            }
            return null;
        }
    }

    public class DbMigrationAsync
    {
        public void Migrate(ILiteDatabaseAsync db, int dbVersion)
        {
            while (db.UserVersion < dbVersion)
            {
                GetMigration(db.UserVersion)?.ProcessMigration(db);
            }
        }

        private IMigrateDatabaseAsync GetMigration(int userVersion)
        {
            if (userVersion < 1)
            {
                return new MigrateDatabaseVersion1Async();
            }
            return null;
        }
    }
    internal class MigrateDatabaseVersion1 : IMigrateDatabase
    {
        public void ProcessMigration(ILiteDatabase db)
        {
            db.UserVersion = 1;
        }
    }

    internal class MigrateDatabaseVersion1Async : IMigrateDatabaseAsync
    {
        public void ProcessMigration(ILiteDatabaseAsync db)
        {
            db.UserVersion = 1;
        }
    }
}
