using Newtonsoft.Json;
using System.Runtime.Serialization;
using System.ComponentModel.DataAnnotations;
using System.Text;
using System.Collections.Generic;
using System;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V3.Events
{
    /// <summary>
    ///     SourceV2
    /// </summary>
    [DataContract(Name = "SourceV2")]
    public class SourceV2 : IEquatable<SourceV2>, IValidatableObject
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="SourceV2" /> class.
        /// </summary>
        [JsonConstructorAttribute]
        protected SourceV2()
        {
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="SourceV2" /> class.
        /// </summary>
        /// <param name="component">component (required).</param>
        /// <param name="identifier">identifier.</param>
        /// <param name="name">name.</param>
        /// <param name="tag">tag.</param>
        public SourceV2(string component = default, Guid? identifier = default, string name = default,
            string tag = default)
        {
            Component = component ??
                        throw new ArgumentNullException(
                            "component is a required property for SourceV2 and cannot be null");
            Identifier = identifier;
            Name = name;
            Tag = tag;
        }

        /// <summary>
        ///     Gets or Sets Component
        /// </summary>
        [DataMember(Name = "component", IsRequired = true, EmitDefaultValue = false)]
        public string Component { get; set; }

        /// <summary>
        ///     Gets or Sets Identifier
        /// </summary>
        [DataMember(Name = "identifier", EmitDefaultValue = true)]
        public Guid? Identifier { get; set; }

        /// <summary>
        ///     Gets or Sets Name
        /// </summary>
        [DataMember(Name = "name", EmitDefaultValue = true)]
        public string Name { get; set; }

        /// <summary>
        ///     Gets or Sets Tag
        /// </summary>
        [DataMember(Name = "tag", EmitDefaultValue = true)]
        public string Tag { get; set; }

        /// <summary>
        ///     Returns the string presentation of the object
        /// </summary>
        /// <returns>String presentation of the object</returns>
        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.Append("class SourceV2 {\n");
            sb.Append("  Component: ").Append(Component).Append("\n");
            sb.Append("  Identifier: ").Append(Identifier).Append("\n");
            sb.Append("  Name: ").Append(Name).Append("\n");
            sb.Append("  Tag: ").Append(Tag).Append("\n");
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
        public override bool Equals(object input) => Equals(input as SourceV2);

        /// <summary>
        ///     Returns true if SourceV2 instances are equal
        /// </summary>
        /// <param name="input">Instance of SourceV2 to be compared</param>
        /// <returns>Boolean</returns>
        public bool Equals(SourceV2 input)
        {
            if (input == null)
            {
                return false;
            }

            return
                (Component == input.Component ||
                 Component != null &&
                 Component.Equals(input.Component)
                ) &&
                (Identifier == input.Identifier ||
                 Identifier != null &&
                 Identifier.Equals(input.Identifier)
                ) &&
                (Name == input.Name ||
                 Name != null &&
                 Name.Equals(input.Name)
                ) &&
                (Tag == input.Tag ||
                 Tag != null &&
                 Tag.Equals(input.Tag)
                );
        }

        /// <summary>
        ///     Gets the hash code
        /// </summary>
        /// <returns>Hash code</returns>
        public override int GetHashCode()
        {
            var hashCode = 41;

            if (Component != null)
            {
                hashCode = hashCode * 59 + Component.GetHashCode();
            }

            if (Identifier != null)
            {
                hashCode = hashCode * 59 + Identifier.GetHashCode();
            }

            if (Name != null)
            {
                hashCode = hashCode * 59 + Name.GetHashCode();
            }

            if (Tag != null)
            {
                hashCode = hashCode * 59 + Tag.GetHashCode();
            }

            return hashCode;
        }

        /// <summary>
        ///     To validate all properties of the instance
        /// </summary>
        /// <param name="validationContext">Validation context</param>
        /// <returns>Validation Result</returns>
        IEnumerable<ValidationResult> IValidatableObject.Validate(ValidationContext validationContext)
        {
            yield break;
        }
    }
}
