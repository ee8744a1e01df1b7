/*
 * Adds a nullable script error code to a PowerShell execution response; the code stays null unless
 * set.
 */
namespace VELVEREN.Win32.Agent.Entity.Script
{
    using VELVEREN.Win32.Agent.Entity.Script.Enums;

    public class ScriptExecutionResponse : PowershellExecutionResponse
    {
        public ScriptErrorCode? ScriptErrorCode { get; set; }
    }
}
