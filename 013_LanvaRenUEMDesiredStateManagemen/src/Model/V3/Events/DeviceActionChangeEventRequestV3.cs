using Newtonsoft.Json;
using System.Runtime.Serialization;
using System.ComponentModel.DataAnnotations;
using System.Text;
using System.Collections.Generic;
using System.Linq;
using System;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Model.V3.Events
{
    /// <summary>
    ///     Device Action Change event request payload.
    /// </summary>
    [DataContract(Name = "DeviceActionChangeEventRequestV3")]
    public class DeviceActionChangeEventRequestV3 : IEquatable<DeviceActionChangeEventRequestV3>,
        IValidatableObject
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="DeviceActionChangeEventRequestV3" /> class.
        /// </summary>
        [JsonConstructorAttribute]
        protected DeviceActionChangeEventRequestV3()
        {
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="DeviceActionChangeEventRequestV3" /> class.
        /// </summary>
        /// <param name="deviceContext">deviceContext (required).</param>
        /// <param name="actionChangeEvents">List of Action Change Events (required).</param>
        /// <param name="uemCustomerUuid">UEM Customer UUID sent by LanvaRen UEM and derived from Auth Headers for Company Id &amp; Organization Group Id (required).</param>
        public DeviceActionChangeEventRequestV3(DeviceContextV2 deviceContext = default,
            List<DeviceActionChangeModelV3> actionChangeEvents = default, Guid uemCustomerUuid = default)
        {
            DeviceContext = deviceContext ??
                            throw new ArgumentNullException(
                                "deviceContext is a required property for DeviceActionChangeEventRequestV3 and cannot be null");
            ActionChangeEvents = actionChangeEvents ??
                                 throw new ArgumentNullException(
                                     "actionChangeEvents is a required property for DeviceActionChangeEventRequestV3 and cannot be null");
            UemCustomerUuid = uemCustomerUuid;
        }

        /// <summary>
        ///     Gets or Sets DeviceContext
        /// </summary>
        [DataMember(Name = "device_context", IsRequired = true, EmitDefaultValue = false)]
        public DeviceContextV2 DeviceContext { get; set; }

        /// <summary>
        ///     List of Action Change Events
        /// </summary>
        [DataMember(Name = "action_change_events", IsRequired = true, EmitDefaultValue = false)]
        public List<DeviceActionChangeModelV3> ActionChangeEvents { get; set; }

        /// <summary>
        ///     UEM Customer UUID sent by LanvaRen UEM and derived from Auth Headers for Company Id &amp; Organization Group Id
        /// </summary>
        [DataMember(Name = "uem_customer_uuid", IsRequired = true, EmitDefaultValue = false)]
        public Guid UemCustomerUuid { get; set; }

        /// <summary>
        ///     Returns the string presentation of the object
        /// </summary>
        /// <returns>String presentation of the object</returns>
        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.Append("class DeviceActionChangeEventRequestV3 {\n");
            sb.Append("  DeviceContext: ").Append(DeviceContext).Append("\n");
            sb.Append("  ActionChangeEvents: ").Append(ActionChangeEvents).Append("\n");
            sb.Append("  UemCustomerUuid: ").Append(UemCustomerUuid).Append("\n");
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
        public override bool Equals(object input) => Equals(input as DeviceActionChangeEventRequestV3);

        /// <summary>
        ///     Returns true if DeviceActionChangeEventRequestV3 instances are equal
        /// </summary>
        /// <param name="input">Instance of DeviceActionChangeEventRequestV3 to be compared</param>
        /// <returns>Boolean</returns>
        public bool Equals(DeviceActionChangeEventRequestV3 input)
        {
            if (input == null)
            {
                return false;
            }

            return
                (DeviceContext == input.DeviceContext ||
                 DeviceContext != null &&
                 DeviceContext.Equals(input.DeviceContext)
                ) &&
                (ActionChangeEvents == input.ActionChangeEvents ||
                 ActionChangeEvents != null &&
                 input.ActionChangeEvents != null &&
                 ActionChangeEvents.SequenceEqual(input.ActionChangeEvents)
                ) &&
                (UemCustomerUuid == input.UemCustomerUuid ||
                 UemCustomerUuid.Equals(input.UemCustomerUuid)
                );
        }

        /// <summary>
        ///     Gets the hash code
        /// </summary>
        /// <returns>Hash code</returns>
        public override int GetHashCode()
        {
            var hashCode = 41;

            if (DeviceContext != null)
            {
                hashCode = hashCode * 59 + DeviceContext.GetHashCode();
            }

            if (ActionChangeEvents != null)
            {
                hashCode = hashCode * 59 + ActionChangeEvents.GetHashCode();
            }

            hashCode = hashCode * 59 + UemCustomerUuid.GetHashCode();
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
