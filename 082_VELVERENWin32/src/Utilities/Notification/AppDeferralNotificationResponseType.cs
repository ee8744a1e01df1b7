namespace VELVEREN.Win32.Utilities.Notification
{
	public enum AppDeferralNotificationResponseType
	{
        Ignored = 0, Install = 1, Defer = 2 , Cancel = 3
	}
}
