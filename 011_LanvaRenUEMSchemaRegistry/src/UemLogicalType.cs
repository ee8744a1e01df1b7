/*
 * Names are matched case-sensitively by Enum.TryParse against the uemLogicalType schema property;
 * NONE has no CLR type mapping.
 */
#region


#endregion

namespace LanvaRen.UEM.SchemaRegistry
{
    public enum UemLogicalType
    {
        NONE,
        VERSION,
        IP_ADDRESS_V4,
        UUID,
        UNIX_EPOCH_MS,
        ISO_8601_UTC,
        INT_BOOLEAN,
        ISO_8601_DATE_ONLY,
        IP_ADDRESS_V6
    }
}
