/*
 * Carries a profile's settings as a data contract: identity (name, Guid uuid, int id, unique key),
 * version numbers, flags, context and password strings, and the payload list. Only DataMember
 * members take part in contract-based serialization, each under the snake_case name in its
 * attribute, so those names must match the incoming data.
 */
namespace LanvaRen.UEM.SyncML.Generator.Profiles.Model.PayloadModel
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.Serialization;

    [DataContract]
    public class ProfilePayloadSettings
    {
        [DataMember(Name = "name")]
        public string ProfileName { get; set; }

        [DataMember(Name = "uuid")]
        public Guid ProfileUuid { get; set; }

        [DataMember(Name = "id")]
        public int ProfileId { get; set; }

        [DataMember(Name = "unique_key")]
        public string ProfileUniqueKey { get; set; }

        [DataMember(Name = "version_id")]
        public int ProfileVersionId { get; set; }

        [DataMember(Name = "version")]
        public int Version { get; set; }

        [DataMember(Name = "native_client_payload_exists")]
        public bool NativeClientPayloadExists { get; set; }

        [DataMember(Name = "lock_on_device")]
        public bool LockOnDevice { get; set; }

        [DataMember(Name = "context")]
        public string ProfileContext { get; set; }

        [DataMember(Name = "unlock_password")]
        public string UnlockPassword { get; set; }

        [DataMember(Name = "configuration_type")]
        public string ConfigurationType { get; set; }

        [DataMember(Name = "ddui_payload")]
        public string DDUIPayload { get; set; }

        /// <summary>
        /// Each payload is a flat string-to-string map; a newly constructed instance starts with an
        /// empty list, so adding needs no null check.
        /// </summary>
        [DataMember(Name = "payloads")]
        public List<Dictionary<string, string>> ProfilePayload { get; set; } = new List<Dictionary<string, string>>();
    }
}
