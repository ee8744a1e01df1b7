/*
 * Architecture a sensor runs under. Aliases share values, so Only64Bit, Bit64 and x64 are all 3,
 * and ToString on 3 may print any of them.
 */
namespace VELVEREN.Win32.Agent.Entity.DeviceSensors
{
    public enum ExecutionArchitecture
    {
        Unknown = 0,
        Legacy = 1,
        Only32Bit = 2,
        Only64Bit = 3,
        Either64Or32Bit = 4,
        Native = 5,
        SAME = 6,
        Default = 7,
        AUTO = 8,
        CurrentProcessArchitecture = 9,
        Is64BitProcess = 10,
        Both = 11,
        // Names the callers use for the members above.
        Bit32 = Only32Bit,
        Bit64 = Only64Bit,
        x64 = Only64Bit,
        AnyArchitecture = Either64Or32Bit,
    }
}
