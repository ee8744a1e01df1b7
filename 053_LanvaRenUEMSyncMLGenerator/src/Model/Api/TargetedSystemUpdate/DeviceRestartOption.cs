/*
 * Restart choices for targeted system updates; UNKNOWN is the zero default.
 */
namespace LanvaRen.UEM.SyncML.Generator.Model.Api.TargetedSystemUpdate
{
    public enum DeviceRestartOption
    {
        UNKNOWN,
        DO_NOT_RESTART,
        FORCE_RESTART,
        USER_ENGAGED_RESTART
    }
}
