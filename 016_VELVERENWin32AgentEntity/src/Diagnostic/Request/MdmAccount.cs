/*
 * Snapshot of an MDM account: server address, last access, failure and success times kept as
 * strings, and the user UPN.
 */
namespace VELVEREN.Win32.Agent.Entity.Diagnostic.Request
{
    public class MdmAccount
    {
        public string ManagementServerAddress { get; set; }
        public string ServerLastAccessTime { get; set; }
        public string ServerLastFailureTime { get; set; }
        public string ServerLastSuccessTime { get; set; }
        public string UserUpn { get; set; }
    }
}
