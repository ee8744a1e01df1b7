/*
 * AC power state held in one byte; 0xFF marks it unknown.
 */
namespace VELVEREN.Win32.Agent.Entity.DeviceDetails
{
    public enum AcLineStatus : byte
    {
        Offline = 0x00,
        Online = 0x01,
        Unknown = 0xFF
    }
}
