/*
 * Tracks one profile for one user: name, unique id, status, user id, version, target and context.
 * CompositeKey joins UniqueId and UserSid, so the same profile gets a separate key per user.
 * UserSid starts empty; its setter is internal, so outside the assembly it changes only through
 * SetUserSidIfUserContextProfileOrDefault.
 */
using System;
using EvviNo.Hub.Win32Agent.Common.Util;

namespace Core.Model
{
    public partial class ProfilexModel
    {
        public string CompositeKey 
        {
            get
            {
                Enforce.NotNullOrWhitespace(UniqueId, nameof(UniqueId));
                Enforce.NotNullOrWhitespace(UserSid, nameof(UserSid));
                return UniqueId + "_" + UserSid;
            }
        }
        public string Name { get; set;}

        public string UniqueId { get; set;}

        public string Status { get; set;}

        public string UserId { get; set;}

        public string ProfileUuid { get; set;}

        public string Version { get; set;}

        public int? ProfileTarget { get; set;}

        public string ProfileContext { get; set;}

        public string CreatedOn { get; set;}

        public string UserSid { get; internal set; } = string.Empty;

        /// <summary>
        /// A blank ProfileContext or "Device" in any case maps to S-1-5-18, the LocalSystem SID.
        /// Any other context takes the given SID, with null turned into an empty string. For
        /// example, context "User" with a null userSid sets UserSid to "", and context "device"
        /// with any SID sets "S-1-5-18".
        /// </summary>
        public void SetUserSidIfUserContextProfileOrDefault(string userSid)
        {
           
            if (userSid == null)
            {
                userSid = string.Empty;
            }

            if (string.IsNullOrWhiteSpace(this.ProfileContext))
            {
                this.UserSid = "S-1-5-18";
            }
            else
            {
                this.UserSid = this.ProfileContext.Equals("Device", StringComparison.OrdinalIgnoreCase)
                    ? "S-1-5-18"
                    : userSid;
            }
        }
    }
}
