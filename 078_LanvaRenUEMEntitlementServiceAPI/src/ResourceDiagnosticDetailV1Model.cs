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
    /// ResourceDiagnosticDetailV1Model
    /// </summary>
    [DataContract(Name = "ResourceDiagnosticDetailV1Model")]
    public class ResourceDiagnosticDetailV1Model : IEquatable<ResourceDiagnosticDetailV1Model>, IValidatableObject
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ResourceDiagnosticDetailV1Model" /> class.
        /// </summary>
        /// <param name="diagnosticEntitlementStatus">Status of resource derived at the end of evaluation of rules, or value of resource_entitlement_status_override.</param>
        /// <param name="resourceUuid">Unique identifier for a resource that was evaluated.</param>
        /// <param name="rulesEvaluated">rulesEvaluated.</param>
        public ResourceDiagnosticDetailV1Model(string diagnosticEntitlementStatus = default(string), Guid resourceUuid = default(Guid), List<DiagnosticRuleDefinitionV1Model> rulesEvaluated = default(List<DiagnosticRuleDefinitionV1Model>))
        {
            this.DiagnosticEntitlementStatus = diagnosticEntitlementStatus;
            this.ResourceUuid = resourceUuid;
            this.RulesEvaluated = rulesEvaluated;
        }
        
        /// <summary>
        /// Status of resource derived at the end of evaluation of rules, or value of resource_entitlement_status_override
        /// </summary>
        /// <value>Status of resource derived at the end of evaluation of rules, or value of resource_entitlement_status_override</value>
        [DataMember(Name = "diagnostic_entitlement_status", EmitDefaultValue = true)]
        public string DiagnosticEntitlementStatus { get; set; }

        /// <summary>
        /// Unique identifier for a resource that was evaluated
        /// </summary>
        /// <value>Unique identifier for a resource that was evaluated</value>
        [DataMember(Name = "resource_uuid", EmitDefaultValue = false)]
        public Guid ResourceUuid { get; set; }

        /// <summary>
        /// Gets or Sets RulesEvaluated
        /// </summary>
        [DataMember(Name = "rules_evaluated", EmitDefaultValue = true)]
        public List<DiagnosticRuleDefinitionV1Model> RulesEvaluated { get; set; }

        /// <summary>
        /// Returns the string presentation of the object
        /// </summary>
        /// <returns>String presentation of the object</returns>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("class ResourceDiagnosticDetailV1Model {\n");
            sb.Append("  DiagnosticEntitlementStatus: ").Append(DiagnosticEntitlementStatus).Append("\n");
            sb.Append("  ResourceUuid: ").Append(ResourceUuid).Append("\n");
            sb.Append("  RulesEvaluated: ").Append(RulesEvaluated).Append("\n");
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
            return this.Equals(input as ResourceDiagnosticDetailV1Model);
        }

        /// <summary>
        /// Returns true if ResourceDiagnosticDetailV1Model instances are equal
        /// </summary>
        /// <param name="input">Instance of ResourceDiagnosticDetailV1Model to be compared</param>
        /// <returns>Boolean</returns>
        public bool Equals(ResourceDiagnosticDetailV1Model input)
        {
            if (input == null)
                return false;

            return 
                (
                    this.DiagnosticEntitlementStatus == input.DiagnosticEntitlementStatus ||
                    (this.DiagnosticEntitlementStatus != null &&
                    this.DiagnosticEntitlementStatus.Equals(input.DiagnosticEntitlementStatus))
                ) && 
                (
                    this.ResourceUuid == input.ResourceUuid ||
                    (this.ResourceUuid != null &&
                    this.ResourceUuid.Equals(input.ResourceUuid))
                ) && 
                (
                    this.RulesEvaluated == input.RulesEvaluated ||
                    this.RulesEvaluated != null &&
                    input.RulesEvaluated != null &&
                    this.RulesEvaluated.SequenceEqual(input.RulesEvaluated)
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
                if (this.DiagnosticEntitlementStatus != null)
                    hashCode = (hashCode * 59) + this.DiagnosticEntitlementStatus.GetHashCode();
                hashCode = (hashCode * 59) + this.ResourceUuid.GetHashCode();
                if (this.RulesEvaluated != null)
                    hashCode = (hashCode * 59) + this.RulesEvaluated.Aggregate(0, (h, r) => h * 31 + (r == null ? 0 : r.GetHashCode()));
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
