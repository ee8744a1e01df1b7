using Newtonsoft.Json;
using System.Runtime.Serialization;
using System.ComponentModel.DataAnnotations;
using System.Text;
using System.Collections.Generic;
using System.Linq;
using System;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V3.Events
{
    /// <summary>
    ///     DeviceActionChangeModelV3
    /// </summary>
    [DataContract(Name = "DeviceActionChangeModelV3")]
    public class DeviceActionChangeModelV3 : IEquatable<DeviceActionChangeModelV3>, IValidatableObject
    {
        /// <summary>
        ///     Node status.
        /// </summary>
        /// <value>Node status.</value>
        [DataMember(Name = "status", IsRequired = true, EmitDefaultValue = false)]
        public DeviceActionStatusV2 Status { get; set; }

        /// <summary>
        ///     State of Node to use for Device evaluation. Should avoid use of not_applicable status.
        /// </summary>
        /// <value>State of Node to use for Device evaluation. Should avoid use of not_applicable status.</value>
        [DataMember(Name = "status_reason", IsRequired = true, EmitDefaultValue = false)]
        public ActionStatusReasonV3 StatusReason { get; set; }

        /// <summary>
        ///     type of resource
        /// </summary>
        /// <value>type of resource</value>
        [DataMember(Name = "resource_type", IsRequired = true, EmitDefaultValue = false)]
        public ResourceTypeV2 ResourceType { get; set; }

        /// <summary>
        ///     Initializes a new instance of the <see cref="DeviceActionChangeModelV3" /> class.
        /// </summary>
        [JsonConstructorAttribute]
        protected DeviceActionChangeModelV3()
        {
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="DeviceActionChangeModelV3" /> class.
        /// </summary>
        /// <param name="action">The Action associated with the node (required).</param>
        /// <param name="lastModifiedAt">lastModifiedAt.</param>
        /// <param name="resourceUuid">resource UUID (required).</param>
        /// <param name="resourceIdentifier">resource identifier.</param>
        /// <param name="sources">sources.</param>
        /// <param name="status">Node status. (required).</param>
        /// <param name="statusReason">State of Node to use for Device evaluation. Should avoid use of not_applicable status. (required).</param>
        /// <param name="statusReasonDescription">statusReasonDescription (required).</param>
        /// <param name="target">Target entity.  For Change type kind, this would be the UID of the Resource being affected while for Command type Actions, this would likely be an API endpoint (required).</param>
        /// <param name="version">version.</param>
        /// <param name="resourceType">type of resource (required).</param>
        public DeviceActionChangeModelV3(string action = default, DateTime lastModifiedAt = default,
            Guid resourceUuid = default, string resourceIdentifier = default, List<SourceV2> sources = default,
            DeviceActionStatusV2 status = default, ActionStatusReasonV3 statusReason = default,
            string statusReasonDescription = default, string target = default, string version = default,
            ResourceTypeV2 resourceType = default)
        {
            Action = action ??
                     throw new ArgumentNullException(
                         "action is a required property for DeviceActionChangeModelV3 and cannot be null");
            ResourceUuid = resourceUuid;
            Status = status;
            StatusReason = statusReason;
            StatusReasonDescription = statusReasonDescription ??
                                      throw new ArgumentNullException(
                                          "statusReasonDescription is a required property for DeviceActionChangeModelV3 and cannot be null");
            Target = target ??
                     throw new ArgumentNullException(
                         "target is a required property for DeviceActionChangeModelV3 and cannot be null");
            ResourceType = resourceType;
            LastModifiedAt = lastModifiedAt;
            ResourceIdentifier = resourceIdentifier;
            Sources = sources;
            Version = version;
        }

        /// <summary>
        ///     The Action associated with the node
        /// </summary>
        /// <value>The Action associated with the node</value>
        [DataMember(Name = "action", IsRequired = true, EmitDefaultValue = false)]
        public string Action { get; set; }

        /// <summary>
        ///     Gets or Sets LastModifiedAt
        /// </summary>
        [DataMember(Name = "last_modified_at", EmitDefaultValue = false)]
        public DateTime LastModifiedAt { get; set; }

        /// <summary>
        ///     resource UUID
        /// </summary>
        /// <value>resource UUID</value>
        [DataMember(Name = "resource_uuid", IsRequired = true, EmitDefaultValue = false)]
        public Guid ResourceUuid { get; set; }

        /// <summary>
        ///     resource identifier
        /// </summary>
        /// <value>resource identifier</value>
        [DataMember(Name = "resource_identifier", EmitDefaultValue = false)]
        public string ResourceIdentifier { get; set; }

        /// <summary>
        ///     Gets or Sets Sources
        /// </summary>
        [DataMember(Name = "sources", EmitDefaultValue = false)]
        public List<SourceV2> Sources { get; set; }

        /// <summary>
        ///     Gets or Sets StatusReasonDescription
        /// </summary>
        [DataMember(Name = "status_reason_description", IsRequired = true, EmitDefaultValue = false)]
        public string StatusReasonDescription { get; set; }

        /// <summary>
        ///     Target entity.  For Change type kind, this would be the UID of the Resource being affected while for Command type
        ///     Actions, this would likely be an API endpoint
        /// </summary>
        /// <value>
        ///     Target entity.  For Change type kind, this would be the UID of the Resource being affected while for Command
        ///     type Actions, this would likely be an API endpoint
        /// </value>
        [DataMember(Name = "target", IsRequired = true, EmitDefaultValue = false)]
        public string Target { get; set; }

        /// <summary>
        ///     Gets or Sets Version
        /// </summary>
        [DataMember(Name = "version", EmitDefaultValue = false)]
        public string Version { get; set; }

        /// <summary>
        ///     Returns the string presentation of the object
        /// </summary>
        /// <returns>String presentation of the object</returns>
        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.Append("class DeviceActionChangeModelV3 {\n");
            sb.Append("  Action: ").Append(Action).Append("\n");
            sb.Append("  LastModifiedAt: ").Append(LastModifiedAt).Append("\n");
            sb.Append("  ResourceUuid: ").Append(ResourceUuid).Append("\n");
            sb.Append("  ResourceIdentifier: ").Append(ResourceIdentifier).Append("\n");
            sb.Append("  Sources: ").Append(Sources).Append("\n");
            sb.Append("  Status: ").Append(Status).Append("\n");
            sb.Append("  StatusReason: ").Append(StatusReason).Append("\n");
            sb.Append("  StatusReasonDescription: ").Append(StatusReasonDescription).Append("\n");
            sb.Append("  Target: ").Append(Target).Append("\n");
            sb.Append("  Version: ").Append(Version).Append("\n");
            sb.Append("  ResourceType: ").Append(ResourceType).Append("\n");
            sb.Append("}\n");
            return sb.ToString();
        }

        /// <summary>
        ///     Returns the JSON string presentation of the object
        /// </summary>
        /// <returns>JSON string presentation of the object</returns>
        public virtual string ToJson() => JsonConvert.SerializeObject(this, Formatting.Indented);

        /// <summary>
        ///     Returns true if objects are equal
        /// </summary>
        /// <param name="input">Object to be compared</param>
        /// <returns>Boolean</returns>
        public override bool Equals(object input) => Equals(input as DeviceActionChangeModelV3);

        /// <summary>
        ///     Returns true if DeviceActionChangeModelV3 instances are equal
        /// </summary>
        /// <param name="input">Instance of DeviceActionChangeModelV3 to be compared</param>
        /// <returns>Boolean</returns>
        public bool Equals(DeviceActionChangeModelV3 input)
        {
            if (input == null)
            {
                return false;
            }

            return
                (Action == input.Action ||
                 Action != null &&
                 Action.Equals(input.Action)
                ) &&
                (LastModifiedAt == input.LastModifiedAt ||
                 LastModifiedAt.Equals(input.LastModifiedAt)
                ) &&
                (ResourceUuid == input.ResourceUuid ||
                 ResourceUuid.Equals(input.ResourceUuid)
                ) &&
                (ResourceIdentifier == input.ResourceIdentifier ||
                 ResourceIdentifier != null &&
                 ResourceIdentifier.Equals(input.ResourceIdentifier)
                ) &&
                (Sources == input.Sources ||
                 Sources != null &&
                 input.Sources != null &&
                 Sources.SequenceEqual(input.Sources)
                ) &&
                (Status == input.Status ||
                 Status.Equals(input.Status)
                ) &&
                (StatusReason == input.StatusReason ||
                 StatusReason.Equals(input.StatusReason)
                ) &&
                (StatusReasonDescription == input.StatusReasonDescription ||
                 StatusReasonDescription != null &&
                 StatusReasonDescription.Equals(input.StatusReasonDescription)
                ) &&
                (Target == input.Target ||
                 Target != null &&
                 Target.Equals(input.Target)
                ) &&
                (Version == input.Version ||
                 Version != null &&
                 Version.Equals(input.Version)
                ) &&
                (ResourceType == input.ResourceType ||
                 ResourceType.Equals(input.ResourceType)
                );
        }

        /// <summary>
        ///     Gets the hash code
        /// </summary>
        /// <returns>Hash code</returns>
        public override int GetHashCode()
        {
            var hashCode = 41;

            if (Action != null)
            {
                hashCode = hashCode * 59 + Action.GetHashCode();
            }

            hashCode = hashCode * 59 + LastModifiedAt.GetHashCode();
            hashCode = hashCode * 59 + ResourceUuid.GetHashCode();
            if (ResourceIdentifier != null)
            {
                hashCode = hashCode * 59 + ResourceIdentifier.GetHashCode();
            }

            if (Sources != null)
            {
                hashCode = hashCode * 59 + Sources.GetHashCode();
            }

            hashCode = hashCode * 59 + Status.GetHashCode();
            hashCode = hashCode * 59 + StatusReason.GetHashCode();
            if (StatusReasonDescription != null)
            {
                hashCode = hashCode * 59 + StatusReasonDescription.GetHashCode();
            }

            if (Target != null)
            {
                hashCode = hashCode * 59 + Target.GetHashCode();
            }

            if (Version != null)
            {
                hashCode = hashCode * 59 + Version.GetHashCode();
            }

            hashCode = hashCode * 59 + ResourceType.GetHashCode();
            return hashCode;
        }

        /// <summary>
        ///     To validate all properties of the instance
        /// </summary>
        /// <param name="validationContext">Validation context</param>
        /// <returns>Validation Result</returns>
        IEnumerable<ValidationResult> IValidatableObject.Validate(ValidationContext validationContext)
        {
            // StatusReasonDescription (string) maximum
            if (StatusReasonDescription != null && StatusReasonDescription.Length > 2048)
            {
                yield return new ValidationResult("Invalid value for StatusReasonDescription, length must be less than 2048.",
                    new[] {"StatusReasonDescription"});
            }
        }
    }
}
