using System.Runtime.Serialization;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2
{
    /// <summary>
    /// A seeded resource of a V2 or V3 resources response.
    /// </summary>
    [DataContract(Name = "SeededResourceV2Model")]
    public class SeededResourceV2Model
    {
        [DataMember(Name = "identifier", EmitDefaultValue = false)]
        public string Identifier { get; set; }
    }
}
