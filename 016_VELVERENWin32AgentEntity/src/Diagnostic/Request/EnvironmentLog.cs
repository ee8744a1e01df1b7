/*
 * Names one environment type to include in a diagnostics item.
 */
using VELVEREN.Win32.Agent.Entity.Diagnostic.Enums;

namespace VELVEREN.Win32.Agent.Entity.Diagnostic.Request
{
    public sealed class EnvironmentLog
    {
        public EnvironmentType Type { get; set; }
    }
}
