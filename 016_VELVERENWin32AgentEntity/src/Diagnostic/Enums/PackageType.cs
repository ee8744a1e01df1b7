/*
 * Which logs a diagnostic package collects, with Description text on the first four. Each value is
 * one choice, not a bit flag: All is 2, not Agents combined with Device. Hub, System and
 * HubAndSystem are aliases equal to Agents, Device and All.
 */
using System.ComponentModel;

namespace VELVEREN.Win32.Agent.Entity.Diagnostic.Enums
{
    /// <summary>
    /// The kind of logs to collect for a diagnostic package.
    /// </summary>
    public enum PackageType
    {
        [Description("Collect only Agents Log for Diagnostic packages.")]
        Agents = 0,

        [Description("Collect only Device specific Logs for Diagnostic packages.")]
        Device = 1,

        [Description("Collect All the available Logs for Diagnostic packages.")]
        All = 2,

        /// <summary>
        /// Value 3 is unused, so Additional is 4.
        /// </summary>
        [Description("Collect app Logs which are neither part of hub or system for Diagnostic packages.")]
        Additional = 4,
        /// <summary>
        /// From None onward the members have no Description.
        /// </summary>
        None = 5,
        Custom = 6,
        Diagnostic = 7,
        FilesOnly = 8,
        HubDiag = 9,
        Zip = 10,
        // Names the callers use for the members above.
        [Description("Collect only Agents Log for Diagnostic packages.")]
        Hub = Agents,
        [Description("Collect only Device specific Logs for Diagnostic packages.")]
        System = Device,
        [Description("Collect All the available Logs for Diagnostic packages.")]
        HubAndSystem = All,
    }
}
