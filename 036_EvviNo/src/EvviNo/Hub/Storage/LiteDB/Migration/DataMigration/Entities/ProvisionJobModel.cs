namespace EvviNo.Hub.Storage.LiteDB.Migration.DataMigration.Entities
{
    /// <summary>
    /// Model class for migrating ProvisionJob data.
    /// </summary>
    internal class ProvisionJobModel : Core.Model.ProvisionJobModel
    {
    }
}
