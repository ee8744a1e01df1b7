/*
 * Contract for a single check that yields one Status.
 */
namespace EvviNo.WUA.Diagnostic.Business.DeviceStatus.State
{
	using VELVEREN.Win32.Agent.Entity.Diagnostic.Response;

	public interface IState
	{
		Status Get();
	}
}
