namespace VELVEREN.Win32.Utilities.Notification
{
	public enum AppDeferralNotificationResponseType
	{
        Ignored = 0, Install = 1, Defer = 2 , Cancel = 3,
        // Responses the deferral notification callers use; next free numbers, the code does not settle them.
        Restart = 4, AlreadyInstalled = 5, NotShown = 6, AskMeLater = 7
	}
}
