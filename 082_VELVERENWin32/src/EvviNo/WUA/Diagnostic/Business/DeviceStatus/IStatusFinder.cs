/*
 * Contract for producing the list of device Status entries.
 */
namespace EvviNo.WUA.Diagnostic.Business.DeviceStatus
{
	using VELVEREN.Win32.Agent.Entity.Diagnostic.Response;
	using System.Collections.Generic;

	public interface IStatusFinder
	{
		List<Status> GetDeviceStatus();
	}
}
