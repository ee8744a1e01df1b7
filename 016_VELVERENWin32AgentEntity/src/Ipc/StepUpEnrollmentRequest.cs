/*
 * IPC request carrying an OTA token and a flag to remove third-party MDM.
 */
namespace VELVEREN.Win32.Agent.Entity.Ipc
{
    public class StepUpEnrollmentRequest
    {
        public string OtaToken
        {
            get;
            set;
        }
        public bool RemoveThirdPartyMdm
        {
            get;
            set;
        }
    }
}
