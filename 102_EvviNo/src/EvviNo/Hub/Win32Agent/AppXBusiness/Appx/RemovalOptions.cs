/*
 * Bit flags passed to the wrapper's RemovePackageAsync; members combine with bitwise OR, and None
 * sets none.
 */
using System;

namespace EvviNo.Hub.Win32Agent.AppXBusiness.Appx
{
    [Flags]
    public enum RemovalOptions : uint
    {
        None = 0x0,
        PreserveRoamableApplicationData = 0x80,
        PreserveApplicationData = 0x1000,
        DeferRemovalWhenPackagesAreInUse = 0x2000,
        RemoveForAllUsers = 0x80000,
    }
}
