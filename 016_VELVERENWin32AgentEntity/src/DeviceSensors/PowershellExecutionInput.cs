/*
 * Carries the settings for one PowerShell run: command or script file path, target architecture,
 * timeout, user interactivity, admin elevation flag, executor paths and user SID.
 */
namespace VELVEREN.Win32.Agent.Entity.DeviceSensors
{
    public class PowershellExecutionInput
    {
        public string PowershellCommand { get; set; }
        public ExecutionArchitecture ExecutionArchitecture { get; set; }
        public int TimeOut { get; set; }
        public bool IsUserInteractive { get; set; }
        public string PowershellExecutorFileNameForAdminFlow { get; set; }
        public bool RunAsAdmin { get; set; }
        public string UserSid { get; set; }
        public string WindowsPowershellExecutorFilePath { get; set; }
        public string ScriptFilePath { get; set; }
    }
}
