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
    /// Response schema for bulk action status update fault.
    /// </summary>
    [DataContract(Name = "ActionStatusBulkResponseFaultV2")]
    public class ActionStatusBulkResponseFaultV2 : IEquatable<ActionStatusBulkResponseFaultV2>, IValidatableObject
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ActionStatusBulkResponseFaultV2" /> class.
        /// </summary>
        /// <param name="requestItem">requestItem.</param>
        /// <param name="message">message.</param>
        public ActionStatusBulkResponseFaultV2(ActionStatusV2Model requestItem = default(ActionStatusV2Model), string message = default(string))
        {
            this.RequestItem = requestItem;
            this.Message = message;
        }
        
        /// <summary>
        /// Gets or Sets RequestItem
        /// </summary>
        [DataMember(Name = "request_item", EmitDefaultValue = false)]
        public ActionStatusV2Model RequestItem { get; set; }

        /// <summary>
        /// Gets or Sets Message
        /// </summary>
        [DataMember(Name = "message", EmitDefaultValue = true)]
        public string Message { get; set; }

        /// <summary>
        /// Returns the string presentation of the object
        /// </summary>
        /// <returns>String presentation of the object</returns>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("class ActionStatusBulkResponseFaultV2 {\n");
            sb.Append("  RequestItem: ").Append(RequestItem).Append("\n");
            sb.Append("  Message: ").Append(Message).Append("\n");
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
            return this.Equals(input as ActionStatusBulkResponseFaultV2);
        }

        /// <summary>
        /// Returns true if ActionStatusBulkResponseFaultV2 instances are equal
        /// </summary>
        /// <param name="input">Instance of ActionStatusBulkResponseFaultV2 to be compared</param>
        /// <returns>Boolean</returns>
        public bool Equals(ActionStatusBulkResponseFaultV2 input)
        {
            if (input == null)
                return false;

            return 
                (
                    this.RequestItem == input.RequestItem ||
                    (this.RequestItem != null &&
                    this.RequestItem.Equals(input.RequestItem))
                ) && 
                (
                    this.Message == input.Message ||
                    (this.Message != null &&
                    this.Message.Equals(input.Message))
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
                    if (this.RequestItem != null)
                    hashCode = (hashCode * 59) + this.RequestItem.GetHashCode();
                    if (this.Message != null)
                    hashCode = (hashCode * 59) + this.Message.GetHashCode();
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
