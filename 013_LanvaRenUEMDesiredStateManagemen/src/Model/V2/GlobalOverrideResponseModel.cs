using System.Collections.Generic;
using System.Runtime.Serialization;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2
{
    /// <summary>
    /// A global override of a resources response.
    /// </summary>
    [DataContract(Name = "GlobalOverrideResponseModel")]
    public class GlobalOverrideResponseModel
    {
        [DataMember(Name = "metadata", EmitDefaultValue = false)]
        public Dictionary<string, string> Metadata { get; set; }
    }
}
