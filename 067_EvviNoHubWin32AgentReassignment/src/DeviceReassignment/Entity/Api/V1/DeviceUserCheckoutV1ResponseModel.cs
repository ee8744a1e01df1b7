/*
 * Wire model of the V1 checkout reply, read as a data contract with snake_case names. AutoMapper
 * copies it into DeviceCheckoutResponse.
 */
using System;
using System.Runtime.Serialization;

namespace EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Entity.Api.V1
{
    [DataContract]
    public class DeviceUserCheckoutV1ResponseModel
    {
        /// <summary>
        /// This member has no EmitDefaultValue setting, so it is written even when it holds the
        /// default value.
        /// </summary>
        [DataMember(Name = "aw_hmac_token")]
        public Guid AwHmacToken { get; set; }

        [DataMember(Name = "user_uuid", EmitDefaultValue = false)]
        public Guid UserUuid { get; set; }

        [DataMember(Name = "email_address", EmitDefaultValue = false)]
        public string EmailAddress { get; set; }

        [DataMember(Name = "first_name", EmitDefaultValue = false)]
        public string FirstName { get; set; }

        [DataMember(Name = "last_name", EmitDefaultValue = false)]
        public string LastName { get; set; }

        /// <summary>
        /// The member is written even when false. The initializer makes a new instance start as
        /// true.
        /// </summary>
        [DataMember(Name = "is_device_organization_group_changed")]
        public bool IsDeviceOrganizationGroupChanged { get; set; } = true;
    }
}
