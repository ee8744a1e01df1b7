/*
 * JSON models for reporting profile status: one entry per profile uuid, version and status,
 * wrapped in a request with a profile list.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace VELVEREN.Win32.Agent.Entity.Profiles
{
    public class ProfileStatusModel
    {
        [JsonProperty("profile_uuid")]
        public Guid ProfileUuid { get; set; }

        [JsonProperty("version")]
        public string Version { get; set; }

        [JsonProperty("status")]
        public string Status { get; set; }
    }

    public class ProfileStatusRequestModel
    {
        /// <summary>
        /// Defaults to true, so the flag is sent as true unless a caller clears it.
        /// </summary>
        [JsonProperty("is_selective_profile_list_sample")]
        public bool IsSelectiveProfileListSample
        {
            get;
            set;
        } = true;

        [JsonProperty("profiles")]
        public List<ProfileStatusModel> Profiles { get; set; }
    }
}
