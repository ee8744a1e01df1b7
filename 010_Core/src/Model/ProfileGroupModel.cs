/*
 * Profile group tied to a user id, with a name, a type, its creation time kept as a string and the
 * execution context of the profile.
 */
using System;

namespace Core.Model
{
    public partial class ProfileGroupModel
    {
        public string Id { get; set;}

        public string Name { get; set; }

        public string Type { get; set; }

        public string UserId { get; set; }

        public string CreatedOn { get; set; }

        public VELVEREN.Win32.Agent.Entity.ProfileExecutionContext ProfileExecutionContext { get; set; }
    }
}
