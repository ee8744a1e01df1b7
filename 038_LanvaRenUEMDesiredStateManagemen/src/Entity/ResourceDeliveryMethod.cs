/*
 * Resource delivery channels 0 to 2, with EnumMember strings matching the names; UNKNOWN is the
 * default.
 */
using System.Runtime.Serialization;

namespace LanvaRen.UEM.DesiredStateManagement.Entity
{
    public enum ResourceDeliveryMethod
    {
        [EnumMember(Value = "UNKNOWN")]
        UNKNOWN = 0,

        [EnumMember(Value = "DDM")]
        DDM = 1,

        [EnumMember(Value = "MDM")]
        MDM = 2
    }

}
