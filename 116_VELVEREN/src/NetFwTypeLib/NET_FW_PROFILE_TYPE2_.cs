/*
 * Lists the profile values accepted by the firewall policy indexer; domain, private and public are
 * single bits.
 */
using System.Runtime.InteropServices;

namespace NetFwTypeLib
{

    [TypeIdentifier("58fbcf7c-e7a9-467c-80b3-fc65e8fcca08", "NetFwTypeLib.NET_FW_PROFILE_TYPE2_")]
    public enum NET_FW_PROFILE_TYPE2_
    {
        NET_FW_PROFILE2_DOMAIN = 1,
        NET_FW_PROFILE2_PRIVATE = 2,
        NET_FW_PROFILE2_PUBLIC = 4,
        /// <summary>
        /// This is int.MaxValue, so every bit below the sign bit is set and all single-bit profiles
        /// are covered.
        /// </summary>
        NET_FW_PROFILE2_ALL = 2147483647
    }
}
