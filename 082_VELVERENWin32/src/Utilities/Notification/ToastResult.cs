// Stands in 082 beside Toast and ICreateToastHandler.
namespace VELVEREN.Win32.Agent.Entity.Notification
{
    /// <summary>
    /// Why a toast went away without a button being clicked: the system's dismissal reasons (by name), or Failed.
    /// </summary>
    public enum ToastResult
    {
        UserCanceled = 0,
        ApplicationHidden = 1,
        TimedOut = 2,
        Failed = 3,
    }
}
