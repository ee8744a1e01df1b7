/*
 * Reboot request: the request type, the apps involved, and a deadline and timeout both kept as
 * strings.
 */
namespace VELVEREN.Win32.Agent.Entity.SystemReboot
{
    using System.Collections.Generic;

    public class SystemRebootInput
    {
        public RebootRequestType RebootRequestType { get; set; }

        public List<RebootAppDetails> Apps { get; set; }

        public string Deadline { get; set; }

        public string Timeout { get; set; }
    }
}
