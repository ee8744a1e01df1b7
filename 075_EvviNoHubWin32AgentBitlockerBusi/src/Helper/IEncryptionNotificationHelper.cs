/*
 * Declares one parameterless method, MonitorEncryptionStatusChangedEvent, for implementations to
 * provide.
 */
using VELVEREN.Win32.Utilities.GenericHelper;

namespace EvviNo.Hub.Win32Agent.Bitlocker.Business.Helper
{
    public interface IEncryptionNotificationHelper
    {
        void MonitorEncryptionStatusChangedEvent();
    }
}
