/*
 * Outcome of a remote management request; zero matches no member.
 */
namespace VELVEREN.Win32.Agent.Entity.AdvancedRemoteManagement.Enums
{
    public enum RemoteManagementResponse
    {
        Success = 1,
        Failure,
    }
}
