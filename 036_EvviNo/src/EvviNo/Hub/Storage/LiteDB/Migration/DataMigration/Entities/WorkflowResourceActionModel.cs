/*
 * Holds the old-layout workflow resource action records that are read back during migration.
 */
namespace EvviNo.Hub.Storage.LiteDB.Migration.DataMigration.Entities
{
    internal class WorkflowResourceActionModel
    {
        /// <summary>
        /// Old key, which the migration copies into ResourceUuid of the new model.
        /// </summary>
        public string Id { get; set; }

        public string WorkflowUuid { get; set; }

        public string Action { get; set; }
    }
}
