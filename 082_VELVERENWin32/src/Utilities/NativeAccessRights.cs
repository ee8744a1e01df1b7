using System;

namespace VELVEREN.Win32.Utilities
{
    /// <summary>
    /// Access rights to the service control manager (winsvc.h SC_MANAGER_*).
    /// </summary>
    [Flags]
    public enum ServiceManagerRights : uint
    {
        Connect = 0x0001,
        CreateService = 0x0002,
        AllAccess = 0xF003F,
    }

    /// <summary>
    /// Access rights to a service (winsvc.h SERVICE_*).
    /// </summary>
    [Flags]
    public enum ServiceRights : uint
    {
        ChangeConfig = 0x0002,
        QueryStatus = 0x0004,
        Start = 0x0010,
        Stop = 0x0020,
        StandardRightsRequired = 0xF0000,
        AllAccess = 0xF01FF,
    }

    /// <summary>
    /// Control codes sent to a service (winsvc.h SERVICE_CONTROL_*).
    /// </summary>
    public enum ServiceControl : uint
    {
        Stop = 0x00000001,
    }

    /// <summary>
    /// Access rights to a process (winnt.h PROCESS_*).
    /// </summary>
    [Flags]
    public enum ProcessAccess : uint
    {
        QueryInformation = 0x0400,
        QueryLimitedInformation = 0x1000,
    }
}
