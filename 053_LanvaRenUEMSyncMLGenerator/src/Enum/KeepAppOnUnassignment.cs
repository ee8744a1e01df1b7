/*
 * DEFAULT is zero, so an unset value means DEFAULT, not ENABLED.
 */
namespace LanvaRen.UEM.SyncML.Generator.Enum
{
    public enum KeepAppOnUnassignment
    {
        DEFAULT,
        ENABLED,
        DISABLED
    }
}
