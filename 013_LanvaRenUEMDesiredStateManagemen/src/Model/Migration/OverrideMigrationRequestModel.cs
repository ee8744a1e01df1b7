using System.Runtime.Serialization;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Model.Migration
{
    /// <summary>
    /// Request body of OverridesMigrationApi.MigrateOverrides.
    /// </summary>
    [DataContract(Name = "OverrideMigrationRequestModel")]
    public class OverrideMigrationRequestModel
    {
    }
}
