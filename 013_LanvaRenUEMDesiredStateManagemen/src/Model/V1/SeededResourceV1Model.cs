using System.Runtime.Serialization;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V1
{
    /// <summary>
    /// A seeded resource of a V1 resources response.
    /// </summary>
    [DataContract(Name = "SeededResourceV1Model")]
    public class SeededResourceV1Model
    {
        [DataMember(Name = "identifier", EmitDefaultValue = false)]
        public string Identifier { get; set; }
    }
}
