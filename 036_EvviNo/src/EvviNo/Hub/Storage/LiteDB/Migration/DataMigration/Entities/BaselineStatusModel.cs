namespace EvviNo.Hub.Storage.LiteDB.Migration.DataMigration.Entities
{
    /// <summary>
    /// Model class for migrating BaselineStatus data.
    /// </summary>
    internal class BaselineStatusModel : Core.Model.BaselineStatusModel
    {
    }
}
