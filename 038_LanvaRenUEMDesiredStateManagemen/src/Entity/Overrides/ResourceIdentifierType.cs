/*
 * Ways an override's resource is identified: UNKNOWN 0, then codes 1 to 3.
 */
#pragma warning disable CS1591

namespace LanvaRen.UEM.DesiredStateManagement.Entity.Overrides
{
    public enum ResourceIdentifierType
    {
        UNKNOWN = 0,
        RESOURCE_UUID = 1,
        BUNDLE_IDENTIFIER = 2,
        PAYLOAD_TYPE = 3,
    }
}
