using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using JsonSubTypes;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V2
{
    /// <summary>
    /// Schema for action query.
    /// </summary>
    [DataContract(Name = "ActionQueryV2Model")]
    [JsonConverter(typeof(JsonSubtypes), "ActionCategory")]
    [JsonSubtypes.KnownSubType(typeof(AdminActionRequestV2Model), "ADMIN_ACTION")]
    [JsonSubtypes.KnownSubType(typeof(AdminActionRequestV2Model), "AdminActionRequestV2Model")]
    [JsonSubtypes.KnownSubType(typeof(ResourceActionRequestV2Model), "RESOURCE_ACTION")]
    [JsonSubtypes.KnownSubType(typeof(ResourceDeploymentPolicyActionRequestV2Model), "RESOURCE_DEPLOYMENT_POLICY_ACTION")]
    [JsonSubtypes.KnownSubType(typeof(ResourceActionRequestV2Model), "ResourceActionRequestV2Model")]
    [JsonSubtypes.KnownSubType(typeof(ResourceDeploymentPolicyActionRequestV2Model), "ResourceDeploymentPolicyActionRequestV2Model")]
    public class ActionQueryV2Model : IEquatable<ActionQueryV2Model>, IValidatableObject
    {
        [DataMember(Name = "action_category", IsRequired = true, EmitDefaultValue = false)]
        public ActionCategoryV2 ActionCategory { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ActionQueryV2Model" /> class.
        /// </summary>
        [JsonConstructorAttribute]
        protected ActionQueryV2Model() { }
        /// <summary>
        /// Initializes a new instance of the <see cref="ActionQueryV2Model" /> class.
        /// </summary>
        /// <param name="actionCategory">actionCategory (required).</param>
        /// <param name="actionStatus">actionStatus.</param>
        /// <param name="actionStatusReason">actionStatusReason.</param>
        /// <param name="actionUuid">actionUuid.</param>
        /// <param name="userUuid">userUuid.</param>
        /// <param name="deviceUuid">deviceUuid (required).</param>
        /// <param name="deviceType">deviceType (required).</param>
        public ActionQueryV2Model(ActionCategoryV2 actionCategory = default(ActionCategoryV2), ActionStatusV2? actionStatus = default(ActionStatusV2?), ActionStatusReasonV2? actionStatusReason = default(ActionStatusReasonV2?), Guid? actionUuid = default(Guid?), Guid? userUuid = default(Guid?), Guid deviceUuid = default(Guid), DeviceTypeV2 deviceType = default(DeviceTypeV2))
        {
            this.ActionCategory = actionCategory;
            this.DeviceUuid = deviceUuid;
            this.DeviceType = deviceType;
            this.ActionStatus = actionStatus;
            this.ActionStatusReason = actionStatusReason;
            this.ActionUuid = actionUuid;
            this.UserUuid = userUuid;
        }
        /// <summary>
        /// Gets or Sets ActionStatus
        /// </summary>
        [DataMember(Name = "action_status", EmitDefaultValue = false)]
        public ActionStatusV2? ActionStatus { get; set; }

        /// <summary>
        /// Gets or Sets ActionStatusReason
        /// </summary>
        [DataMember(Name = "action_status_reason", EmitDefaultValue = false)]
        public ActionStatusReasonV2? ActionStatusReason { get; set; }

        /// <summary>
        /// Action uuid that needs to be queried.
        /// </summary>
        /// <value>Action uuid that needs to be queried.</value>
        [DataMember(Name = "action_uuid", EmitDefaultValue = true)]
        public Guid? ActionUuid { get; set; }

        /// <summary>
        /// User uuid for whom the action was configured.
        /// </summary>
        /// <value>User uuid for whom the action was configured.</value>
        [DataMember(Name = "user_uuid", EmitDefaultValue = true)]
        public Guid? UserUuid { get; set; }

        /// <summary>
        /// Device uuid for which the action was configured.
        /// </summary>
        /// <value>Device uuid for which the action was configured.</value>
        [DataMember(Name = "device_uuid", IsRequired = true, EmitDefaultValue = false)]
        public Guid DeviceUuid { get; set; }

        [DataMember(Name = "device_type", IsRequired = true, EmitDefaultValue = false)]
        public DeviceTypeV2 DeviceType { get; set; }


        /// <summary>
        /// Returns the string presentation of the object
        /// </summary>
        /// <returns>String presentation of the object</returns>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("class ActionQueryV2Model {\n");
            sb.Append("  ActionCategory: ").Append(ActionCategory).Append("\n");
            sb.Append("  ActionStatus: ").Append(ActionStatus).Append("\n");
            sb.Append("  ActionStatusReason: ").Append(ActionStatusReason).Append("\n");
            sb.Append("  ActionUuid: ").Append(ActionUuid).Append("\n");
            sb.Append("  UserUuid: ").Append(UserUuid).Append("\n");
            sb.Append("  DeviceUuid: ").Append(DeviceUuid).Append("\n");
            sb.Append("  DeviceType: ").Append(DeviceType).Append("\n");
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
            return this.Equals(input as ActionQueryV2Model);
        }

        /// <summary>
        /// Returns true if ActionQueryV2Model instances are equal
        /// </summary>
        /// <param name="input">Instance of ActionQueryV2Model to be compared</param>
        /// <returns>Boolean</returns>
        public bool Equals(ActionQueryV2Model input)
        {
            if (input == null)
                return false;

            return 
                (
                    this.ActionCategory == input.ActionCategory ||
                    (this.ActionCategory.Equals(input.ActionCategory))
                ) && 
                (
                    this.ActionStatus == input.ActionStatus ||
                    (this.ActionStatus != null &&
                    this.ActionStatus.Equals(input.ActionStatus))
                ) && 
                (
                    this.ActionStatusReason == input.ActionStatusReason ||
                    (this.ActionStatusReason != null &&
                    this.ActionStatusReason.Equals(input.ActionStatusReason))
                ) && 
                (
                    this.ActionUuid == input.ActionUuid ||
                    (this.ActionUuid != null &&
                    this.ActionUuid.Equals(input.ActionUuid))
                ) && 
                (
                    this.UserUuid == input.UserUuid ||
                    (this.UserUuid != null &&
                    this.UserUuid.Equals(input.UserUuid))
                ) && 
                (
                    this.DeviceUuid == input.DeviceUuid ||
                    (this.DeviceUuid.Equals(input.DeviceUuid))
                ) && 
                (
                    this.DeviceType == input.DeviceType ||
                    (this.DeviceType.Equals(input.DeviceType))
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
                    hashCode = (hashCode * 59) + this.ActionCategory.GetHashCode();
                    hashCode = (hashCode * 59) + this.ActionStatus.GetHashCode();
                    hashCode = (hashCode * 59) + this.ActionStatusReason.GetHashCode();
                    if (this.ActionUuid != null)
                    hashCode = (hashCode * 59) + this.ActionUuid.GetHashCode();
                    if (this.UserUuid != null)
                    hashCode = (hashCode * 59) + this.UserUuid.GetHashCode();
                    if (this.DeviceUuid != null)
                    hashCode = (hashCode * 59) + this.DeviceUuid.GetHashCode();
                    hashCode = (hashCode * 59) + this.DeviceType.GetHashCode();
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
            return this.BaseValidate(validationContext);
        }

        /// <summary>
        /// To validate all properties of the instance
        /// </summary>
        /// <param name="validationContext">Validation context</param>
        /// <returns>Validation Result</returns>
        protected IEnumerable<ValidationResult> BaseValidate(ValidationContext validationContext)
        {
            yield break;
        }
    }

}
