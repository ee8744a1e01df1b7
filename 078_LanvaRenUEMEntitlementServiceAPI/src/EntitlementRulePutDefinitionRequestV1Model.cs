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
    /// EntitlementRulePutDefinitionRequestV1Model
    /// </summary>
    [DataContract(Name = "EntitlementRulePutDefinitionRequestV1Model")]
    public class EntitlementRulePutDefinitionRequestV1Model : IEquatable<EntitlementRulePutDefinitionRequestV1Model>, IValidatableObject
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EntitlementRulePutDefinitionRequestV1Model" /> class.
        /// </summary>
        [JsonConstructorAttribute]
        protected EntitlementRulePutDefinitionRequestV1Model() { }
        /// <summary>
        /// Initializes a new instance of the <see cref="EntitlementRulePutDefinitionRequestV1Model" /> class.
        /// </summary>
        /// <param name="entitlementRuleUuid">Unique identifier of an entitlement rule to be updated. (required).</param>
        /// <param name="ruleFilter">ruleFilter.</param>
        /// <param name="type">Determines the format of the value specified in rule_filter which can either be a COMPLEX query or a SIMPLE GROUP ID (required).</param>
        /// <param name="resource">resource (required).</param>
        /// <param name="conflictResolution">conflictResolution (required).</param>
        /// <param name="assignmentStatus">assignmentStatus.</param>
        public EntitlementRulePutDefinitionRequestV1Model(Guid entitlementRuleUuid = default(Guid), string ruleFilter = default(string), string type = default(string), ResourceV1Model resource = default(ResourceV1Model), ConflictResolutionV1Model conflictResolution = default(ConflictResolutionV1Model), string assignmentStatus = default(string))
        {
            this.EntitlementRuleUuid = entitlementRuleUuid;
            // to ensure "type" is required (not null)
            if (type == null)
            {
                throw new ArgumentNullException("type is a required property for EntitlementRulePutDefinitionRequestV1Model and cannot be null");
            }
            else
            {
                this.Type = type;
            }
            // to ensure "resource" is required (not null)
            if (resource == null)
            {
                throw new ArgumentNullException("resource is a required property for EntitlementRulePutDefinitionRequestV1Model and cannot be null");
            }
            else
            {
                this.Resource = resource;
            }
            // to ensure "conflictResolution" is required (not null)
            if (conflictResolution == null)
            {
                throw new ArgumentNullException("conflictResolution is a required property for EntitlementRulePutDefinitionRequestV1Model and cannot be null");
            }
            else
            {
                this.ConflictResolution = conflictResolution;
            }
            this.RuleFilter = ruleFilter;
            this.AssignmentStatus = assignmentStatus;
        }
        
        /// <summary>
        /// Unique identifier of an entitlement rule to be updated.
        /// </summary>
        /// <value>Unique identifier of an entitlement rule to be updated.</value>
        [DataMember(Name = "entitlement_rule_uuid", IsRequired = true, EmitDefaultValue = false)]
        public Guid EntitlementRuleUuid { get; set; }

        /// <summary>
        /// Defines the filter to evaluate candidate resources against, whose format is determined by the value set to the type attribute.
        /// </summary>
        /// <value>Defines the filter to evaluate candidate resources against, whose format is determined by the value set to the type attribute.</value>
        [DataMember(Name = "rule_filter", EmitDefaultValue = true)]
        public string RuleFilter { get; set; }

        /// <summary>
        /// Determines the format of the value specified in rule_filter which can either be a COMPLEX query or a SIMPLE GROUP ID
        /// </summary>
        /// <value>Determines the format of the value specified in rule_filter which can either be a COMPLEX query or a SIMPLE GROUP ID</value>
        [DataMember(Name = "type", IsRequired = true, EmitDefaultValue = false)]
        public string Type { get; set; }

        /// <summary>
        /// Gets or Sets Resource
        /// </summary>
        [DataMember(Name = "resource", IsRequired = true, EmitDefaultValue = false)]
        public ResourceV1Model Resource { get; set; }

        /// <summary>
        /// Gets or Sets ConflictResolution
        /// </summary>
        [DataMember(Name = "conflict_resolution", IsRequired = true, EmitDefaultValue = false)]
        public ConflictResolutionV1Model ConflictResolution { get; set; }

        /// <summary>
        /// Determines how the entitlement status is determined; either by evaluation or explicit assignment.
        /// </summary>
        /// <value>Determines how the entitlement status is determined; either by evaluation or explicit assignment.</value>
        [DataMember(Name = "assignment_status", EmitDefaultValue = true)]
        public string AssignmentStatus { get; set; }

        /// <summary>
        /// Returns the string presentation of the object
        /// </summary>
        /// <returns>String presentation of the object</returns>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("class EntitlementRulePutDefinitionRequestV1Model {\n");
            sb.Append("  EntitlementRuleUuid: ").Append(EntitlementRuleUuid).Append("\n");
            sb.Append("  RuleFilter: ").Append(RuleFilter).Append("\n");
            sb.Append("  Type: ").Append(Type).Append("\n");
            sb.Append("  Resource: ").Append(Resource).Append("\n");
            sb.Append("  ConflictResolution: ").Append(ConflictResolution).Append("\n");
            sb.Append("  AssignmentStatus: ").Append(AssignmentStatus).Append("\n");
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
            return this.Equals(input as EntitlementRulePutDefinitionRequestV1Model);
        }

        /// <summary>
        /// Returns true if EntitlementRulePutDefinitionRequestV1Model instances are equal
        /// </summary>
        /// <param name="input">Instance of EntitlementRulePutDefinitionRequestV1Model to be compared</param>
        /// <returns>Boolean</returns>
        public bool Equals(EntitlementRulePutDefinitionRequestV1Model input)
        {
            if (input == null)
                return false;

            return 
                (
                    this.EntitlementRuleUuid == input.EntitlementRuleUuid ||
                    (this.EntitlementRuleUuid != null &&
                    this.EntitlementRuleUuid.Equals(input.EntitlementRuleUuid))
                ) && 
                (
                    this.RuleFilter == input.RuleFilter ||
                    (this.RuleFilter != null &&
                    this.RuleFilter.Equals(input.RuleFilter))
                ) && 
                (
                    this.Type == input.Type ||
                    (this.Type != null &&
                    this.Type.Equals(input.Type))
                ) && 
                (
                    this.Resource == input.Resource ||
                    (this.Resource != null &&
                    this.Resource.Equals(input.Resource))
                ) && 
                (
                    this.ConflictResolution == input.ConflictResolution ||
                    (this.ConflictResolution != null &&
                    this.ConflictResolution.Equals(input.ConflictResolution))
                ) && 
                (
                    this.AssignmentStatus == input.AssignmentStatus ||
                    (this.AssignmentStatus != null &&
                    this.AssignmentStatus.Equals(input.AssignmentStatus))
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
                hashCode = (hashCode * 59) + this.EntitlementRuleUuid.GetHashCode();
                if (this.RuleFilter != null)
                    hashCode = (hashCode * 59) + this.RuleFilter.GetHashCode();
                if (this.Type != null)
                    hashCode = (hashCode * 59) + this.Type.GetHashCode();
                if (this.Resource != null)
                    hashCode = (hashCode * 59) + this.Resource.GetHashCode();
                if (this.ConflictResolution != null)
                    hashCode = (hashCode * 59) + this.ConflictResolution.GetHashCode();
                if (this.AssignmentStatus != null)
                    hashCode = (hashCode * 59) + this.AssignmentStatus.GetHashCode();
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
            // Type (string) minLength
            if (this.Type != null && this.Type.Length < 1)
            {
                yield return new System.ComponentModel.DataAnnotations.ValidationResult("Invalid value for Type, length must be greater than 1.", new [] { "Type" });
            }

            yield break;
        }
    }

}
