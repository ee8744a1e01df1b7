using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2
{
    /// <summary>
    /// Response schema for bulk query of actions.
    /// </summary>
    [DataContract(Name = "ActionsQueryBulkResponseV2Model")]
    public class ActionsQueryBulkResponseV2Model : IEquatable<ActionsQueryBulkResponseV2Model>, IValidatableObject
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ActionsQueryBulkResponseV2Model" /> class.
        /// </summary>
        /// <param name="actions">actions.</param>
        public ActionsQueryBulkResponseV2Model(List<ActionsQueryResponseV2Model> actions = default(List<ActionsQueryResponseV2Model>))
        {
            this.Actions = actions;
        }
        
        /// <summary>
        /// Gets or Sets Actions
        /// </summary>
        [DataMember(Name = "actions", EmitDefaultValue = false)]
        public List<ActionsQueryResponseV2Model> Actions { get; set; }

        /// <summary>
        /// Returns the string presentation of the object
        /// </summary>
        /// <returns>String presentation of the object</returns>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("class ActionsQueryBulkResponseV2Model {\n");
            sb.Append("  Actions: ").Append(Actions).Append("\n");
            sb.Append("}\n");
            return sb.ToString();
        }

        /// <summary>
        /// Returns the JSON string presentation of the object
        /// </summary>
        /// <returns>JSON string presentation of the object</returns>
        public virtual string ToJson()
        {
            return JsonConvert.SerializeObject(this, Newtonsoft.Json.Formatting.Indented);
        }

        /// <summary>
        /// Returns true if objects are equal
        /// </summary>
        /// <param name="input">Object to be compared</param>
        /// <returns>Boolean</returns>
        public override bool Equals(object input)
        {
            return this.Equals(input as ActionsQueryBulkResponseV2Model);
        }

        /// <summary>
        /// Returns true if ActionsQueryBulkResponseV2Model instances are equal
        /// </summary>
        /// <param name="input">Instance of ActionsQueryBulkResponseV2Model to be compared</param>
        /// <returns>Boolean</returns>
        public bool Equals(ActionsQueryBulkResponseV2Model input)
        {
            if (input == null)
                return false;

            return 
                (
                    this.Actions == input.Actions ||
                    this.Actions != null &&
                    input.Actions != null &&
                    this.Actions.SequenceEqual(input.Actions)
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
                // Suitable nullity checks etc, of course :)
                    if (this.Actions != null)
                    hashCode = (hashCode * 59) + this.Actions.GetHashCode();
                return hashCode;
            }
        }

        /// <summary>
        /// To validate all properties of the instance
        /// </summary>
        /// <param name="validationContext">Validation context</param>
        /// <returns>Validation Result</returns>
        IEnumerable<ValidationResult> IValidatableObject.Validate(ValidationContext validationContext)
        {
            yield break;
        }
    }

}
