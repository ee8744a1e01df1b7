using System.Runtime.Serialization;

namespace LanvaRen.UEM.DesiredStateManagement.Entity
{
    /// <summary>
    /// Represent source type of the application i.e internal or external
    /// Internal - this will used to identify the reference id pair at application level
    /// External - this will used to identify the reference id pair in the belongto group
    /// </summary>
    public enum ApplicationSourceType
    {
        [EnumMember(Value = "UNKNOWN")]
        UNKNOWN = 0,

        [EnumMember(Value = "INTERNAL")]
        INTERNAL = 1,

        [EnumMember(Value = "EXTERNAL")]
        EXTERNAL = 2,
    }
}
