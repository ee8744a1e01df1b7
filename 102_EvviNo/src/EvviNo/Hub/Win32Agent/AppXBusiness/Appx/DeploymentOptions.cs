/*
 * Bit flags, combined with bitwise OR, that callers pass to the package wrapper's add, update and
 * register calls; None is zero.
 */
using System;

namespace EvviNo.Hub.Win32Agent.AppXBusiness.Appx
{
    [Flags]
    public enum DeploymentOptions : uint
    {
        None = 0x0,
        ForceApplicationShutdown = 0x1,
        DevelopmentMode = 0x2,
        InstallAllResources = 0x20,
        ForceTargetApplicationShutdown = 0x40,
        RequiredContentGroupOnly = 0x100,
        ForceUpdateFromAnyVersion = 0x40000,
        RetainFilesOnFailure = 0x200000,
        StageInPlace = 0x400000
    }
}
