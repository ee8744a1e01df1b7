/*
 * Where a job file is downloaded from; RelayServer is zero, the default.
 */
namespace VELVEREN.Win32.Agent.Entity.ProvisionJob
{
    public enum FileDownloadType
    {
        RelayServer = 0,
        Server
    }
}
