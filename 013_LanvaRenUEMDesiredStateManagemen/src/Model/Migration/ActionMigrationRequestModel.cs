using System.Runtime.Serialization;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Model.Migration
{
    /// <summary>
    /// Request body of ActionsMigrationApi.MigrateActions.
    /// </summary>
    [DataContract(Name = "ActionMigrationRequestModel")]
    public class ActionMigrationRequestModel
    {
    }
}
