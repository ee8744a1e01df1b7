using System.Runtime.Serialization;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2
{
    /// <summary>
    /// Response of DiagnosticsV2Api.GetDiagnosticsInfo.
    /// </summary>
    [DataContract(Name = "DiagnosticsResponseV2Model")]
    public class DiagnosticsResponseV2Model
    {
    }
}
