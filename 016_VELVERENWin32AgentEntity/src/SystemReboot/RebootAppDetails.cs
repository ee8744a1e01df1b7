/*
 * One app tied to a reboot request: a guid string, a name and an optional install status.
 */
namespace VELVEREN.Win32.Agent.Entity.SystemReboot
{
    public class RebootAppDetails
    {
        public string Guid { get; set; }

        public string Name { get; set; }

        public uint? InstallStatus { get; set; }
    }
}
