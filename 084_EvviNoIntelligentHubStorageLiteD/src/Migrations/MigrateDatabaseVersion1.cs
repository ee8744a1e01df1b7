/*
 * Version 1 step that only stamps UserVersion as 1; DbMigration's loop checks UserVersion, so
 * setting it ends the loop for a target of 1.
 */
using LiteDB;

namespace EvviNo.IntelligentHub.Storage.LiteDb.Migrations
{
    /// <summary>
    /// Migration to Version 1.
    /// </summary>
    /// <seealso cref="EvviNo.IntelligentHub.Storage.LiteDb.Migrations.IMigrateDatabase" />
    internal class MigrateDatabaseVersion1 : IMigrateDatabase
    {
        /// <inheritdoc />
        public int DbVersion => 1;

        /// <inheritdoc />
        public void ProcessMigration(LiteDatabase db)
        {
            db.UserVersion = this.DbVersion;
        }
    }
}
