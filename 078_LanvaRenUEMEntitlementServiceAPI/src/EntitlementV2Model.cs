using System;
using System.Linq;
using System.Text;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace LanvaRen.UEM.EntitlementService.APIClient.Model
{ 
    /// <summary>
    /// EntitlementV2Model
    /// </summary>
    [DataContract(Name = "EntitlementV2Model")]
    public class EntitlementV2Model : IEquatable<EntitlementV2Model>, IValidatableObject
    {  
        /// <summary>
        /// Initializes a new instance of the <see cref="EntitlementV2Model" /> class.
        /// </summary>
        [JsonConstructorAttribute]
        protected EntitlementV2Model() { }
        /// <summary>
        /// Initializes a new instance of the <see cref="EntitlementV2Model" /> class.
        /// </summary>
        /// <param name="assignmentStatus">assignmentStatus.</param>
        /// <param name="entitlementStatus">entitlementStatus.</param>
        /// <param name="uuid">uuid (required).</param>
        /// <param name="subResources">Sub-resource of entitlement, if any.</param>
        /// <param name="properties">Context attributes of entitlement.</param>
        public EntitlementV2Model(string assignmentStatus = default(string), string entitlementStatus = default(string), Guid uuid = default(Guid), List<SubResourceV2Model> subResources = default(List<SubResourceV2Model>), Dictionary<string, string> properties = default(Dictionary<string, string>))
        {
            this.Uuid = uuid;
            this.AssignmentStatus = assignmentStatus;
            this.EntitlementStatus = entitlementStatus;
            this.SubResources = subResources;
            this.Properties = properties;
        }
        
        /// <summary>
        /// Gets or Sets AssignmentStatus
        /// </summary>
        [DataMember(Name = "assignment_status", EmitDefaultValue = true)]
        public string AssignmentStatus { get; set; }

        /// <summary>
        /// Gets or Sets EntitlementStatus
        /// </summary>
        [DataMember(Name = "entitlement_status", EmitDefaultValue = true)]
        public string EntitlementStatus { get; set; }

        /// <summary>
        /// Unique identifier for an entitlement.
        /// </summary>
        /// <value>Unique identifier for an entitlement.</value>
        [DataMember(Name = "uuid", IsRequired = true, EmitDefaultValue = false)]
        public Guid Uuid { get; set; }

        /// <summary>
        /// Sub-resource of entitlement, if any
        /// </summary>
        /// <value>Sub-resource of entitlement, if any</value>
        [DataMember(Name = "sub_resources", EmitDefaultValue = true)]
        public List<SubResourceV2Model> SubResources { get; set; }

        /// <summary>
        /// Context attributes of entitlement
        /// </summary>
        /// <value>Context attributes of entitlement</value>
        [DataMember(Name = "properties", EmitDefaultValue = true)]
        public Dictionary<string, string> Properties { get; set; }

        /// <summary>
        /// Returns the string presentation of the object
        /// </summary>
        /// <returns>String presentation of the object</returns>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("class EntitlementV2Model {\n");
            sb.Append("  AssignmentStatus: ").Append(AssignmentStatus).Append("\n");
            sb.Append("  EntitlementStatus: ").Append(EntitlementStatus).Append("\n");
            sb.Append("  Uuid: ").Append(Uuid).Append("\n");
            sb.Append("  SubResources: ").Append(SubResources).Append("\n");
            sb.Append("  Properties: ").Append(Properties).Append("\n");
            sb.Append("}\n");
            return sb.ToString();
        }
  
        /// <summary>
        /// Returns the JSON string presentation of the object
        /// </summary>
        /// <returns>JSON string presentation of the object</returns>
        public virtual string ToJson()
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(this, Newtonsoft.Json.Formatting.Indented);
        }

        /// <summary>
        /// Returns true if objects are equal
        /// </summary>
        /// <param name="input">Object to be compared</param>
        /// <returns>Boolean</returns>
        public override bool Equals(object input)
        {
            return this.Equals(input as EntitlementV2Model);
        }

        /// <summary>
        /// Returns true if EntitlementV2Model instances are equal
        /// </summary>
        /// <param name="input">Instance of EntitlementV2Model to be compared</param>
        /// <returns>Boolean</returns>
        public bool Equals(EntitlementV2Model input)
        {
            if (input == null)
                return false;

            return 
                (
                    this.AssignmentStatus == input.AssignmentStatus ||
                    (this.AssignmentStatus != null &&
                    this.AssignmentStatus.Equals(input.AssignmentStatus))
                ) && 
                (
                    this.EntitlementStatus == input.EntitlementStatus ||
                    (this.EntitlementStatus != null &&
                    this.EntitlementStatus.Equals(input.EntitlementStatus))
                ) && 
                (
                    this.Uuid == input.Uuid ||
                    (this.Uuid != null &&
                    this.Uuid.Equals(input.Uuid))
                ) && 
                (
                    this.SubResources == input.SubResources ||
                    this.SubResources != null &&
                    input.SubResources != null &&
                    this.SubResources.SequenceEqual(input.SubResources)
                ) && 
                (
                    this.Properties == input.Properties ||
                    this.Properties != null &&
                    input.Properties != null &&
                    this.Properties.SequenceEqual(input.Properties)
                );
        }

        /// <summary>
        /// Gets the hash code
        /// </summary>
        /// <returns>Hash code</returns>
        public override int GetHashCode()
        {
            unchecked // Overflow is fine, just wrap
            {
                int hashCode = 41;
                if (this.AssignmentStatus != null)
                    hashCode = (hashCode * 59) + this.AssignmentStatus.GetHashCode();
                if (this.EntitlementStatus != null)
                    hashCode = (hashCode * 59) + this.EntitlementStatus.GetHashCode();
                hashCode = (hashCode * 59) + this.Uuid.GetHashCode();
                if (this.SubResources != null)
                    hashCode = (hashCode * 59) + this.SubResources.Aggregate(0, (h, s) => h * 31 + (s == null ? 0 : s.GetHashCode()));
                if (this.Properties != null)
                    hashCode = (hashCode * 59) + this.Properties.Aggregate(0, (h, kv) => h * 31 + (kv.Key.GetHashCode() ^ (kv.Value == null ? 0 : kv.Value.GetHashCode())));
                return hashCode;
            }
        }

        /// <summary>
        /// To validate all properties of the instance
        /// </summary>
        /// <param name="validationContext">Validation context</param>
        /// <returns>Validation Result</returns>
        IEnumerable<System.ComponentModel.DataAnnotations.ValidationResult> IValidatableObject.Validate(ValidationContext validationContext)
        {
            yield break;
        }
    }

}
