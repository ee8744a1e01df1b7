using System;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2
{
    [DataContract(Name = "ResourceTypeActionStatusRequestV2Model")]
    public class ResourceTypeActionStatusRequestV2Model : System.IEquatable<ResourceTypeActionStatusRequestV2Model>, IValidatableObject
    {

        /// <summary>
        /// Initializes a new instance of the <see cref="ResourceTypeActionStatusRequestV2Model" /> class.
        /// </summary>
        /// <param name="bulkStatusUpdate">bulkStatusUpdate.</param>
        public ResourceTypeActionStatusRequestV2Model(ResourceTypeActionStatusUpdateV2Model bulkStatusUpdate = default(ResourceTypeActionStatusUpdateV2Model))
        {
            this.BulkStatusUpdate = bulkStatusUpdate;
        }

        /// <summary>
        /// Gets or Sets BulkStatusUpdate
        /// </summary>
        [DataMember(Name = "bulk_status_update", EmitDefaultValue = false)]
        public ResourceTypeActionStatusUpdateV2Model BulkStatusUpdate { get; set; }

        /// <summary>
        /// Returns the string presentation of the object
        /// </summary>
        /// <returns>String presentation of the object</returns>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("class ResourceTypeActionStatusRequestV2Model {\n");
            sb.Append("  BulkStatusUpdate: ").Append(BulkStatusUpdate).Append("\n");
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
            return this.Equals(input as ResourceTypeActionStatusRequestV2Model);
        }

        /// <summary>
        /// Returns true if ResourceTypeActionStatusRequestV2Model instances are equal
        /// </summary>
        /// <param name="input">Instance of ResourceTypeActionStatusRequestV2Model to be compared</param>
        /// <returns>Boolean</returns>
        public bool Equals(ResourceTypeActionStatusRequestV2Model input)
        {
            if (input == null)
                return false;

            return
                (
                    this.BulkStatusUpdate == input.BulkStatusUpdate ||
                    (this.BulkStatusUpdate != null &&
                    this.BulkStatusUpdate.Equals(input.BulkStatusUpdate))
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
                if (this.BulkStatusUpdate != null)
                    hashCode = hashCode * 59 + this.BulkStatusUpdate.GetHashCode();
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
