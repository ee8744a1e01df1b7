namespace EvviNo.Hub.Storage.LiteDB.Migration.DataMigration.Entities
{
    /// <summary>
    /// Model for migration of AppDependency data
    /// </summary>
    internal class AppDependencyModel
    {
        /// <summary>
        /// Gets or sets string id that refers app
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets Id that refers to dependency app
        /// </summary>
        public string DependencyId { get; set; }
    }
}
