/*
 * Carries user group UUIDs from the JSON key user_group_uuids. The list starts empty, so an absent
 * key leaves it empty rather than null.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace LanvaRen.UEM.DesiredStateManagement.Entity.UserManagment
{
    public sealed class UserGroupsResponse
    {
        [JsonPropertyName("user_group_uuids")]
        public IList<Guid> UserGroupUuids { get; set; } = new List<Guid>();
    }
}
