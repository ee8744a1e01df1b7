namespace VELVEREN.Win32.Utilities.ProcessStartHelper
{
	public interface IAwProcessFactory
	{
		/// <summary>
		/// Creates a new Process Info
		/// </summary>
		/// <returns>Process Info</returns>
		IAwProcess GetNewAwProcessInstance();
	}
}
