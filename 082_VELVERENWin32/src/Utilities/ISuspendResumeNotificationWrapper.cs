using System;

namespace VELVEREN.Win32.Utilities
{
    public interface ISuspendResumeNotificationWrapper : IDisposable
    {
        event SuspendResumeNotificationWrapper.DeviceNotifyCallbackRoutine SuspendResumeNotificationUpdated;
    }
}
