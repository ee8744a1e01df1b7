/*
 * Single-byte battery state; NoSystemBattery is 128 and Unknown is 255.
 */
namespace VELVEREN.Win32.Agent.Entity.DeviceDetails
{
    public enum BatteryStatus : byte
    {
        High = 1,
        Low = 2,
        Critical = 4,
        Charging = 8,
        NoSystemBattery = 128,
        Unknown = 255
    }
}
