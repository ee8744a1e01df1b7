namespace Provider.LiteDB
{
    using global::LiteDB;

    /// <summary>
    /// Interface to process db migration.
    /// </summary>
    internal interface IMigrateDatabase
    {
        /// <summary>
        /// Processing the migration
        /// </summary>
        /// <param name="db">Database object to be migrated</param>
        void ProcessMigration(ILiteDatabase db);
    }
}
