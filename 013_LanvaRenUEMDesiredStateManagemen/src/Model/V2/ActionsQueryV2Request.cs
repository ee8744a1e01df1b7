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
    /// Request schema for retrieval of actions, based on the filter options.
    /// </summary>
    [DataContract(Name = "ActionsQueryV2Request")]
    public class ActionsQueryV2Request : IEquatable<ActionsQueryV2Request>, IValidatableObject
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ActionsQueryV2Request" /> class.
        /// </summary>
        [JsonConstructorAttribute]
        protected ActionsQueryV2Request() { }
        /// <summary>
        /// Initializes a new instance of the <see cref="ActionsQueryV2Request" /> class.
        /// </summary>
        /// <param name="filters">Query data object for query of actions required (required).</param>
        public ActionsQueryV2Request(List<ActionQueryV2Model> filters = default(List<ActionQueryV2Model>))
        {
            // to ensure "filters" is required (not null)
            if (filters == null)
            {
                throw new ArgumentNullException("filters is a required property for ActionsQueryV2Request and cannot be null");
            }
            else
            {
                this.Filters = filters;
            }
        }

        /// <summary>
        /// Query data object for query of actions required
        /// </summary>
        /// <value>Query data object for query of actions required</value>
        [DataMember(Name = "filters", IsRequired = true, EmitDefaultValue = false)]
        public List<ActionQueryV2Model> Filters { get; set; }


        /// <summary>
        /// Returns the string presentation of the object
        /// </summary>
        /// <returns>String presentation of the object</returns>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("class ActionsQueryV2Request {\n");
            sb.Append("  Filters: ").Append(Filters).Append("\n");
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
            return this.Equals(input as ActionsQueryV2Request);
        }

        /// <summary>
        /// Returns true if ActionsQueryV2Request instances are equal
        /// </summary>
        /// <param name="input">Instance of ActionsQueryV2Request to be compared</param>
        /// <returns>Boolean</returns>
        public bool Equals(ActionsQueryV2Request input)
        {
            if (input == null)
                return false;

            return 
                (
                    this.Filters == input.Filters ||
                    this.Filters != null &&
                    input.Filters != null &&
                    this.Filters.SequenceEqual(input.Filters)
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
                    if (this.Filters != null)
                    hashCode = (hashCode * 59) + this.Filters.GetHashCode();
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
