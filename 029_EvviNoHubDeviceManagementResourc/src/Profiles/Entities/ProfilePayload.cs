/*
 * Defines the JSON shapes exchanged with the management server for profiles: requests for profile
 * payloads and resource actions, a paged list of managed profiles, and the profile payload itself
 * with its settings dictionaries. Newtonsoft attributes map each property to its snake_case field,
 * and properties without one serialize under their C# name. ProfilePayload can be turned into a
 * ProfilePayloadModel for use by other agent code.
 */
using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.Agent.Entity.Profiles;
using Core.Model;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace EvviNo.Hub.DeviceManagementResources.Profiles.Entities
{
    /// <summary>
    /// DDUIProfilePayload
    /// </summary>
    public class DDUIProfilePayload
    {
        /// <summary>
        /// Each dictionary is one group of generated setting names and values, all kept as strings.
        /// </summary>
        [JsonProperty("generated_settings")]
        public List<Dictionary<string, string>> GeneratedSettings { get; set; }
    }

    /// <summary>
    /// ProfilePayloadRequest
    /// </summary>
    public class ProfilePayloadRequest
    {
        /// <summary>
        /// Lists the profiles whose payloads are requested; with default serializer settings a null
        /// list is written as JSON null.
        /// </summary>
        [JsonProperty("profile_uuids")]
        public List<Guid> ProfileUuids { get; set; }

        [JsonProperty("target")]
        public string Target { get; set; }

        /// <summary>
        /// The token is carried as a field of the JSON body.
        /// </summary>
        [JsonProperty("access_token")]
        public string AccessToken { get; set; }
    }

    /// <summary>
    /// DeviceResourceActionsRequestModel
    /// </summary>
    public class DeviceResourceActionsRequestModel
    {
        [JsonProperty("resources")]
        public List<DeviceResourceActionModel> Resources { get; set; }

        [JsonProperty("access_token")]
        public string AccessToken { get; set; }
    }

    /// <summary>
    /// DeviceResourceActionModel
    /// </summary>
    public class DeviceResourceActionModel
    {
        /// <summary>
        /// Unlike Override, the resource id here is a Guid, so the server value must parse as one
        /// when read.
        /// </summary>
        [JsonProperty("resource_uuid")]
        public Guid ResourceUuid { get; set; }

        [JsonProperty("resource_type")]
        public string ResourceType { get; set; }

        [JsonProperty("action")]
        public string Action { get; set; }
    }

    /// <summary>
    /// ManagedProfilesResponseModel
    /// </summary>
    public class ManagedProfilesResponseModel
    {
        [JsonProperty("profiles")]
        public List<ManagedProfile> Profiles { get; set; }

        /// <summary>
        /// Paging fields are copied straight from the response; nothing here checks them against
        /// the number of entries in Profiles.
        /// </summary>
        [JsonProperty("page")]
        public int Page { get; set; }

        [JsonProperty("page_size")]
        public int PageSize { get; set; }

        [JsonProperty("total")]
        public int Total { get; set; }
    }

    /// <summary>
    /// ManagedProfile
    /// </summary>
    public class ManagedProfile
    {
        [JsonProperty("profile_uuid")]
        public Guid ProfileUuid { get; set; }

        [JsonProperty("unique_key")]
        public string UniqueKey { get; set; }

        [JsonProperty("version")]
        public int Version { get; set; }

        /// <summary>
        /// Nullable, so a missing or null profile_target leaves it null; the converter reads and
        /// writes enum values as their names rather than numbers.
        /// </summary>
        [JsonProperty("profile_target")]
        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public ProfileTarget? ProfileTarget { get; set; }

        /// <summary>
        /// A status string that matches no ServerProfileStatus name makes deserialization throw.
        /// </summary>
        [JsonProperty("status")]
        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public ServerProfileStatus Status { get; set; }

        [JsonProperty("context")]
        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public ProfileContext Context { get; set; }
    }

    /// <summary>
    /// ProfileResultDescription
    /// </summary>
    public class ProfileResultDescription
    {
        /// <summary>
        /// No JsonProperty attributes, so these serialize under their C# names.
        /// </summary>
        public string Errors { get; set; }

        public ProfileErrorCode ProfileErrorCode { get; set; }
    }

    /// <summary>
    /// ProfilePayload
    /// </summary>
    public class ProfilePayload
    {
        [JsonProperty("name")]
        public string Name
        {
            get; set;
        }

        [JsonProperty("uuid")]
        public Guid Uuid
        {
            get; set;
        }

        [JsonProperty("unique_key")]
        public string UniqueKey
        {
            get; set;
        }

        /// <summary>
        /// Version is a string here, whereas ManagedProfile carries it as an int.
        /// </summary>
        [JsonProperty("version")]
        public string Version
        {
            get; set;
        }

        [JsonProperty("native_client_payload_exists")]
        public bool NativeClientPayloadExists
        {
            get; set;
        }

        [JsonProperty("lock_on_device")]
        public bool LockOnDevice
        {
            get; set;
        }

        [JsonProperty("context")]
        public string Context
        {
            get; set;
        }

        [JsonProperty("unlock_password")]
        public string UnlockPassword
        {
            get; set;
        }

        /// <summary>
        /// Each dictionary is one payload's settings; the extension methods pick one by its
        /// PayloadType entry.
        /// </summary>
        [JsonProperty("payloads")]
        public List<Dictionary<string, string>> PayloadList
        {
            get; set;
        }

        /// <summary>
        /// Represents if profile IsBlocked or not.
        /// </summary>
        [JsonProperty("is_blocked")]
        public bool IsBlocked { get; set; }

        /// <summary>
        /// Represents if the profiles is DDUIProfile or not
        /// </summary>
        [JsonProperty("is_ddui_profile")]
        public bool IsDDUIProfile { get; set; }

        /// <summary>
        /// Represents the Json payload of DDUI profile 
        /// </summary>
        [JsonProperty("ddui_payload")]
        public string DDUIPayload { get; set; }

        /// <summary>
        /// Kept as the raw string from the server; no date parsing happens here.
        /// </summary>
        [JsonProperty("resource_created_at")]
        public string CreatedOn { get; set; }
        /// <summary>
        /// A flag that indicates if the profile has been loaded in device or user context.
        /// </summary>
        public bool LoadedOnlyDeviceContext { get; set; }

        /// <summary>
        /// ToProfilePayloadModel
        /// </summary>
        /// <returns>ProfilePayloadModel.</returns>
        public ProfilePayloadModel ToProfilePayloadModel()
        {
            // Copies only the fields the model shares; IsDDUIProfile, DDUIPayload, CreatedOn and
            // LoadedOnlyDeviceContext are left behind. PayloadList is assigned by reference, so
            // both objects share one list.
            var profilePayloadModel = new ProfilePayloadModel
            {
                Name = Name,
                Uuid = Uuid,
                UniqueKey = UniqueKey,
                Version = Version,
                NativeClientPayloadExists = NativeClientPayloadExists,
                LockOnDevice = LockOnDevice,
                Context = Context,
                UnlockPassword = UnlockPassword,
                PayloadList = PayloadList,
                IsBlocked = IsBlocked
            };
            return profilePayloadModel;
        }
        
    }
}
