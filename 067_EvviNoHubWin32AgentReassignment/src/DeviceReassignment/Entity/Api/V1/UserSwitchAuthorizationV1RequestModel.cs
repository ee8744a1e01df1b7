/*
 * Body of the V1 user switch authorization request. It carries the authentication type, the user's
 * identity values and an organization group, and each member is omitted while it holds its
 * default.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Entity.Api.V1
{
    [DataContract]
    public class UserSwitchAuthorizationV1RequestModel
    {
        [DataMember(Name = "authentication_type", EmitDefaultValue = false)]
        public AuthenticationTypeV1Model AuthenticationType { get; set; }

        /// <summary>
        /// Identity values keyed by UserIdentityName; the member is omitted while the dictionary is
        /// null.
        /// </summary>
        [DataMember(Name = "identities", EmitDefaultValue = false)]
        public Dictionary<UserIdentityName, string> Identities { get; set; }

        [DataMember(Name = "organization_group", EmitDefaultValue = false)]
        public string OrganizationGroup { get; set; }
    }
}
