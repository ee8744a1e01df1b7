using System;

namespace LanvaRen.UEM.SyncML.Generator.Enum
{
    /// <summary>
    /// Install mode flags sent to the deployment agent; several may be ORed together.
    /// </summary>
    [Flags]
    public enum InstallMode
    {
        NONE = 0,
        ALWAYS_AS_SYSTEM = 1,
        ALLOW_LOCAL_UPDATE_CACHING = 2,
        HIDE_BALLOON_TIP = 4
    }
}
