/*
 * Log source components, each carrying Description display text. Values jump from 5 to 21 and from
 * 22 to 41, so a value does not match its position; Hub is an alias for INTELLIGENT_HUB, 1, and
 * repeats its Description.
 */
using System.ComponentModel;

namespace VELVEREN.Win32.Agent.Entity.Diagnostic.Enums
{
    public enum Component
    {
        [Description("All logs")] ALL = 0,

        [Description("EvviNo Intelligent Hub")] INTELLIGENT_HUB = 1,

        [Description("Application Deployment Agent")] SFD = 2,

        [Description("Factory Provisioning Package")] PKG_INSTALLER = 3,

        [Description("Provisioning Agent")] PROV_AGENT = 4,

        [Description("MdmLog")] MDM = 5,

        [Description("Windows")] WINDOWS = 21,

        [Description("PCRefresh")] PC_REFRESH = 22,

        [Description("DEEM Telemetry Agent")] DEEM = 41,

        [Description("Assist")] ASSIST = 42,

        [Description("EvviNo Tunnel")] TUNNEL = 43,
        /// <summary>
        /// None, 44, carries no Description text.
        /// </summary>
        None = 44,
        // Names the callers use for the members above.
        [Description("EvviNo Intelligent Hub")]
        Hub = INTELLIGENT_HUB,
    }
}
