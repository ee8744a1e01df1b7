using System.Runtime.Serialization;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V1.Events
{
    /// <summary>
    /// A source that asks for a desired resource, with the action it asks for.
    /// </summary>
    [DataContract(Name = "DeviceDesiredResourceSourceModel")]
    public class DeviceDesiredResourceSourceModel
    {
        [DataMember(Name = "action_type", EmitDefaultValue = false)]
        public string ActionType { get; set; }

        [DataMember(Name = "source", EmitDefaultValue = false)]
        public Source Source { get; set; }
    }
}
