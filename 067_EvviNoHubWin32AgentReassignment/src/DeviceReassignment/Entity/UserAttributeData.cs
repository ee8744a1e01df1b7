/*
 * Holds the identity values gathered for one user: the chosen UserAttribute, identifiers, and the
 * user name, password and access token. All of them are plain mutable strings.
 */
namespace EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Entity
{
    public class UserAttributeData
    {
        public UserAttribute Attribute { get; set; }

        public string Sid { get; set; }

        public string Upn { get; set; }

        public string SamAccountName { get; set; }

        public string ObjectGuid { get; set; }

        public string UserName { get; set; }

        public string UserPassword { get; set; }

        public string AccessToken { get; set; }

        public string ExternalId { get; set; }
    }
}
