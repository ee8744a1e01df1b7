namespace VELVEREN.Win32.Agent.Entity.DeviceSensors
{
    public enum ExecutionArchitecture
    {
        Unknown = 0,
        Legacy = 1,
        Only32Bit = 2,
        Only64Bit = 3,
        Either64Or32Bit = 4
    }
}
