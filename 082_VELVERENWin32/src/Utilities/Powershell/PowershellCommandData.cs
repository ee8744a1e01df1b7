using EvviNo.Hub.Common;

namespace VELVEREN.Win32.Utilities.Powershell
{
    /// <summary>
    /// Identifies what a PowerShell command is run for (source type, uuid and name), for the execution logs.
    /// </summary>
    public class PowershellCommandData
    {
        public PowershellExecutorSourceType Type { get; set; }

        public string Uuid { get; set; }

        public string Name { get; set; }
    }
}
