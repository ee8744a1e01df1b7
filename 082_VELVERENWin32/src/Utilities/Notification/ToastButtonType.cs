
/*
 * Three toast button roles, implicitly numbered 0, 1 and 2.
 */
namespace VELVEREN.Win32.Utilities.Notification
{
	public enum ToastButtonType
	{
		Primary, Secondary, Tertiary
    }
}
