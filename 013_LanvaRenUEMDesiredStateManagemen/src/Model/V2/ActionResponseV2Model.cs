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
    /// Response schema for action as a result of query.
    /// </summary>
    [DataContract(Name = "ActionResponseV2Model")]
    public class ActionResponseV2Model : IEquatable<ActionResponseV2Model>, IValidatableObject
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ActionResponseV2Model" /> class.
        /// </summary>
        /// <param name="actions">actions.</param>
        /// <param name="resources">resources.</param>
        /// <param name="token">token.</param>
        /// <param name="customerUuid">customerUuid.</param>
        /// <param name="desiredResourcesList">desiredResourcesList.</param>
        public ActionResponseV2Model(List<ActionResponseV2ModelItem> actions = default(List<ActionResponseV2ModelItem>), List<ResourceMetadataV2Model> resources = default(List<ResourceMetadataV2Model>), string token = default(string), Guid? customerUuid = default(Guid?), List<DesiredResourceResponseV2Model> desiredResourcesList = default(List<DesiredResourceResponseV2Model>))
        {
            this.Actions = actions;
            this.Resources = resources;
            this.Token = token;
            this.CustomerUuid = customerUuid;
            this.DesiredResourcesList = desiredResourcesList;
        }
        
        /// <summary>
        /// Gets or Sets Actions
        /// </summary>
        [DataMember(Name = "actions", EmitDefaultValue = true)]
        public List<ActionResponseV2ModelItem> Actions { get; set; }

        /// <summary>
        /// Gets or Sets Resources
        /// </summary>
        [DataMember(Name = "resources", EmitDefaultValue = true)]
        public List<ResourceMetadataV2Model> Resources { get; set; }

        /// <summary>
        /// Gets or Sets Token
        /// </summary>
        [DataMember(Name = "token", EmitDefaultValue = true)]
        public string Token { get; set; }

        /// <summary>
        /// Gets or Sets CustomerUuid
        /// </summary>
        [DataMember(Name = "customer_uuid", EmitDefaultValue = true)]
        public Guid? CustomerUuid { get; set; }

        /// <summary>
        /// Gets or Sets DesiredResourcesList
        /// </summary>
        [DataMember(Name = "desired_resources_list", EmitDefaultValue = true)]
        public List<DesiredResourceResponseV2Model> DesiredResourcesList { get; set; }

        /// <summary>
        /// Returns the string presentation of the object
        /// </summary>
        /// <returns>String presentation of the object</returns>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("class ActionResponseV2Model {\n");
            sb.Append("  Actions: ").Append(Actions).Append("\n");
            sb.Append("  Resources: ").Append(Resources).Append("\n");
            sb.Append("  Token: ").Append(Token).Append("\n");
            sb.Append("  CustomerUuid: ").Append(CustomerUuid).Append("\n");
            sb.Append("  DesiredResourcesList: ").Append(DesiredResourcesList).Append("\n");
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
            return this.Equals(input as ActionResponseV2Model);
        }

        /// <summary>
        /// Returns true if ActionResponseV2Model instances are equal
        /// </summary>
        /// <param name="input">Instance of ActionResponseV2Model to be compared</param>
        /// <returns>Boolean</returns>
        public bool Equals(ActionResponseV2Model input)
        {
            if (input == null)
                return false;

            return 
                (
                    this.Actions == input.Actions ||
                    this.Actions != null &&
                    input.Actions != null &&
                    this.Actions.SequenceEqual(input.Actions)
                ) && 
                (
                    this.Resources == input.Resources ||
                    this.Resources != null &&
                    input.Resources != null &&
                    this.Resources.SequenceEqual(input.Resources)
                ) && 
                (
                    this.Token == input.Token ||
                    (this.Token != null &&
                    this.Token.Equals(input.Token))
                ) && 
                (
                    this.CustomerUuid == input.CustomerUuid ||
                    (this.CustomerUuid != null &&
                    this.CustomerUuid.Equals(input.CustomerUuid))
                ) && 
                (
                    this.DesiredResourcesList == input.DesiredResourcesList ||
                    this.DesiredResourcesList != null &&
                    input.DesiredResourcesList != null &&
                    this.DesiredResourcesList.SequenceEqual(input.DesiredResourcesList)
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
                    if (this.Resources != null)
                    hashCode = (hashCode * 59) + this.Resources.GetHashCode();
                    if (this.Token != null)
                    hashCode = (hashCode * 59) + this.Token.GetHashCode();
                    if (this.CustomerUuid != null)
                    hashCode = (hashCode * 59) + this.CustomerUuid.GetHashCode();
                    if (this.DesiredResourcesList != null)
                    hashCode = (hashCode * 59) + this.DesiredResourcesList.GetHashCode();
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
