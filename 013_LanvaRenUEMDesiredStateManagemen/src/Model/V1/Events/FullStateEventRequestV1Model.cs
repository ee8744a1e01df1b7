using System.Runtime.Serialization;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V1.Events
{
    /// <summary>
    /// Request body of FullStateEventV1Api.PostFullStateEvent.
    /// </summary>
    [DataContract(Name = "FullStateEventRequestV1Model")]
    public class FullStateEventRequestV1Model
    {
    }
}
