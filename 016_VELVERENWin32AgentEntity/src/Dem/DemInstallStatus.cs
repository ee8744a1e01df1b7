/*
 * Install result made of a version, an exit code and an action; Version starts empty rather than
 * null.
 */
using System.Diagnostics.CodeAnalysis;

namespace VELVEREN.Win32.Agent.Entity.Dem
{
    [ExcludeFromCodeCoverage]
    public class DemInstallStatus
    {
            public string Version { get; set; } = string.Empty;

            public int ExitCode { get; set; }

            public DemAction Action { get; set; }
    }
}
