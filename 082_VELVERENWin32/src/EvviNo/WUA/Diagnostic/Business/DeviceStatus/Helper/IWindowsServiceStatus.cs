/*
 * Maps each requested service name to the status messages gathered for it.
 */
namespace EvviNo.WUA.Diagnostic.Business.DeviceStatus.Helper
{
	using VELVEREN.Win32.Agent.Entity.Diagnostic.Response;
	using System.Collections.Generic;

	public interface IWindowsServiceStatus
	{
		Dictionary<string, List<StatusMessage>> GetServiceStatus(List<string> services);
	}
}
