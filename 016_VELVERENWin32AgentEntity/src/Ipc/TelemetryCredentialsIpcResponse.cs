/*
 * IPC reply with a telemetry token, device UDID, ownership as an int and the enrolled user email.
 */
namespace VELVEREN.Win32.Agent.Entity.Ipc
{
    public class TelemetryCredentialsIpcResponse
    {
        public string Token
        {
            get;
            set;
        }

        public string DeviceUdid
        {
            get;
            set;
        }

        public int DeviceOwnership
        {
            get;
            set;
        }

        public string EnrolledUserEmail
        {
            get;
            set;
        }
    }
}
