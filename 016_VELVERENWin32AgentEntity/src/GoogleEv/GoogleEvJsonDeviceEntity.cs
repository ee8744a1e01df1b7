/*
 * Wraps a Google EV resource entry under a Device property.
 */
namespace VELVEREN.Win32.Agent.Entity.GoogleEv
{
    public class GoogleEvJsonDeviceEntity
    {
        public GoogleEvJsonResourceEntity Device { get; set; }
    }
}
