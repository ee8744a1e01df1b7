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
    /// ActionsQueryResponseV2Model
    /// </summary>
    [DataContract(Name = "ActionsQueryResponseV2Model")]
    public class ActionsQueryResponseV2Model : IEquatable<ActionsQueryResponseV2Model>, IValidatableObject
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ActionsQueryResponseV2Model" /> class.
        /// </summary>
        /// <param name="action">action.</param>
        /// <param name="customerUuid">customerUuid.</param>
        public ActionsQueryResponseV2Model(ActionResponseV2ModelItem action = default(ActionResponseV2ModelItem), Guid customerUuid = default(Guid))
        {
            this.Action = action;
            this.CustomerUuid = customerUuid;
        }
        
        /// <summary>
        /// Gets or Sets Action
        /// </summary>
        [DataMember(Name = "action", EmitDefaultValue = false)]
        public ActionResponseV2ModelItem Action { get; set; }

        /// <summary>
        /// Gets or Sets CustomerUuid
        /// </summary>
        [DataMember(Name = "customer_uuid", EmitDefaultValue = false)]
        public Guid CustomerUuid { get; set; }

        /// <summary>
        /// Returns the string presentation of the object
        /// </summary>
        /// <returns>String presentation of the object</returns>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("class ActionsQueryResponseV2Model {\n");
            sb.Append("  Action: ").Append(Action).Append("\n");
            sb.Append("  CustomerUuid: ").Append(CustomerUuid).Append("\n");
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
            return this.Equals(input as ActionsQueryResponseV2Model);
        }

        /// <summary>
        /// Returns true if ActionsQueryResponseV2Model instances are equal
        /// </summary>
        /// <param name="input">Instance of ActionsQueryResponseV2Model to be compared</param>
        /// <returns>Boolean</returns>
        public bool Equals(ActionsQueryResponseV2Model input)
        {
            if (input == null)
                return false;

            return 
                (
                    this.Action == input.Action ||
                    (this.Action != null &&
                    this.Action.Equals(input.Action))
                ) && 
                (
                    this.CustomerUuid == input.CustomerUuid ||
                    (this.CustomerUuid.Equals(input.CustomerUuid))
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
                    if (this.Action != null)
                    hashCode = (hashCode * 59) + this.Action.GetHashCode();
                    if (this.CustomerUuid != null)
                    hashCode = (hashCode * 59) + this.CustomerUuid.GetHashCode();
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
