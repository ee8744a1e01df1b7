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
    ///     DeviceContextV2
    /// </summary>
    [DataContract(Name = "DeviceContextV2")]
    public class DeviceContextV2 : IEquatable<DeviceContextV2>, IValidatableObject
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="DeviceContextV2" /> class.
        /// </summary>
        /// <param name="deviceUuid">deviceUuid.</param>
        /// <param name="userUuid">userUuid.</param>
        public DeviceContextV2(Guid deviceUuid = default, Guid userUuid = default)
        {
            DeviceUuid = deviceUuid;
            UserUuid = userUuid;
        }

        /// <summary>
        ///     Gets or Sets DeviceUuid
        /// </summary>
        [DataMember(Name = "device_uuid", EmitDefaultValue = false)]
        public Guid DeviceUuid { get; set; }

        /// <summary>
        ///     Gets or Sets UserUuid
        /// </summary>
        [DataMember(Name = "user_uuid", EmitDefaultValue = false)]
        public Guid UserUuid { get; set; }

        /// <summary>
        ///     Returns the string presentation of the object
        /// </summary>
        /// <returns>String presentation of the object</returns>
        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.Append("class DeviceContextV2 {\n");
            sb.Append("  DeviceUuid: ").Append(DeviceUuid).Append("\n");
            sb.Append("  UserUuid: ").Append(UserUuid).Append("\n");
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
        public override bool Equals(object input) => Equals(input as DeviceContextV2);

        /// <summary>
        ///     Returns true if DeviceContextV2 instances are equal
        /// </summary>
        /// <param name="input">Instance of DeviceContextV2 to be compared</param>
        /// <returns>Boolean</returns>
        public bool Equals(DeviceContextV2 input)
        {
            if (input == null)
            {
                return false;
            }

            return
                (DeviceUuid == input.DeviceUuid ||
                 DeviceUuid.Equals(input.DeviceUuid)
                ) &&
                (UserUuid == input.UserUuid ||
                 UserUuid.Equals(input.UserUuid)
                );
        }

        /// <summary>
        ///     Gets the hash code
        /// </summary>
        /// <returns>Hash code</returns>
        public override int GetHashCode()
        {
            var hashCode = 41;
            hashCode = hashCode * 59 + DeviceUuid.GetHashCode();
            hashCode = hashCode * 59 + UserUuid.GetHashCode();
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
