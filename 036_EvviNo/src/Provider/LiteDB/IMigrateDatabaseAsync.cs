namespace Provider.LiteDB
{
    using global::LiteDB.Async;

    /// <summary>
    /// Interface to process db migration.
    /// </summary>
    internal interface IMigrateDatabaseAsync
    {
        /// <summary>
        /// Processing the migration
        /// </summary>
        /// <param name="db">Database object to be migrated</param>
        void ProcessMigration(ILiteDatabaseAsync db);
    }
}
