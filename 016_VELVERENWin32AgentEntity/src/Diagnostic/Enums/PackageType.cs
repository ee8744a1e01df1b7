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

        [Description("Collect app Logs which are neither part of hub or system for Diagnostic packages.")]
        Additional = 4
    }
}
