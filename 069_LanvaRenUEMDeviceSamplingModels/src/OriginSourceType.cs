namespace LanvaRen.UEM.DeviceSampling.Models
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;
    using LanvaRen.UEM.Extensions.Json;
    using System.Text.Json.Serialization;

    
    /// <summary>
    /// Describes possible origin source types
    /// </summary>
    [Newtonsoft.Json.JsonConverter(typeof(StringEnumConverter))]
    [System.Text.Json.Serialization.JsonConverter(typeof(JsonStringEnumMemberConverter<OriginSourceType>))]
    public enum OriginSourceType
    {
        /// <summary>
        /// None
        /// </summary>
        [System.Runtime.Serialization.EnumMember(Value = "NONE")]
        None = 0,
        /// <summary>
        /// P2P + BranchCache
        /// </summary>
        [System.Runtime.Serialization.EnumMember(Value = "P2P_BC")]
        P2PBranchCache = 1,
        /// <summary>
        /// CDN without Fallback
        /// </summary>
        [System.Runtime.Serialization.EnumMember(Value = "CDN")]
        Cdn = 2,
        /// <summary>
        /// CDN with Fallback
        /// </summary>
        [System.Runtime.Serialization.EnumMember(Value = "CDN_AW")]
        Cdn_Aw = 3,
        /// <summary>
        /// LanvaRen Content Gateway
        /// </summary>
        [System.Runtime.Serialization.EnumMember(Value = "AW")]
        Aw = 4,
        /// <summary>
        /// P2P + CDN with Fallback + LanvaRen Content Gateway
        /// </summary>
        [System.Runtime.Serialization.EnumMember(Value = "P2P_CDN_AW")]
        P2P_Cdn_Aw = 7,
        /// <summary>
        /// P2P  
        /// </summary>
        [System.Runtime.Serialization.EnumMember(Value = "P2P")]
        P2P = 8,
    }
}
