/*
 * Platforms numbered 1 to 11 in declared order. Only ANDROID is set explicitly, so inserting a
 * member shifts every later number.
 */
namespace LanvaRen.UEM.DesiredStateManagement.Entity.GlobalOverride
{
    #pragma warning disable CS1591
    /// <summary>
    ///     Id of table: platform.id
    /// </summary>
    public enum DeviceType
    {
        ANDROID = 1,
        APPLE,
        LINUX,
        APPLE_OS_X,
        WIN_RT,
        WINDOWS_MOBILE,
        ZEBRA_PRINTER,
        DATA_MAX_O_NEIL_PRINTER,
        TOSHIBA_PRINTER,
        AVERY_DENNISON_PRINTER,
        IOT_PRINTER
    }
}
