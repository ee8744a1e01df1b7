/*
 * Profile state record that maps to snake-case JSON names and compares by value. Two instances are
 * equal when their profile_uuid and version match, whatever their identifier or name.
 */
namespace VELVEREN.Win32.Agent.Entity.Profiles
{
    using Newtonsoft.Json;
    using System;

    public class DeviceStateProfileEntity : IEquatable<DeviceStateProfileEntity>
    {
        [JsonProperty("profile_uuid")]
        public string ProfileUuid { get; set; }

        [JsonProperty("version")]
        public string Version { get; set; }

        /// <summary>
        /// The JSON key identifier fills ProfileUdid, which neither Equals nor GetHashCode looks
        /// at.
        /// </summary>
        [JsonProperty("identifier")]
        public string ProfileUdid { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        public override bool Equals(object obj)
        {
            // Any object of another type becomes null through the as cast, and the typed overload
            // then reports not equal.
            return this.Equals(obj as DeviceStateProfileEntity);
        }

        public bool Equals(DeviceStateProfileEntity other)
        {
            if (other == null)
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            // Uses ordinal string equality on the two key fields, so two null uuids with matching
            // versions also compare equal.
            return this.ProfileUuid == other.ProfileUuid && this.Version == other.Version;
        }

        public override int GetHashCode()
        {
            // Hashes only the two fields that Equals compares, with null counting as 0, so equal
            // instances always get the same hash.
            return (this.ProfileUuid != null ? this.ProfileUuid.GetHashCode() : 0) ^ (this.Version != null ? this.Version.GetHashCode() : 0);
        }
    }
}
