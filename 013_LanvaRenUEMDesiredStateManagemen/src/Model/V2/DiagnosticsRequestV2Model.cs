using System.Runtime.Serialization;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2
{
    /// <summary>
    /// Request body of DiagnosticsV2Api.GetDiagnosticsInfo.
    /// </summary>
    [DataContract(Name = "DiagnosticsRequestV2Model")]
    public class DiagnosticsRequestV2Model
    {
    }
}
