/*
 * Supplies a single hardware device ID string for Omadm.
 */
namespace VELVEREN.Win32.Utilities.GenericHelper
{
	public interface IHardwareDeviceIdHelper
	{
		string GetOmadmHardwareDeviceId();
	}
}
