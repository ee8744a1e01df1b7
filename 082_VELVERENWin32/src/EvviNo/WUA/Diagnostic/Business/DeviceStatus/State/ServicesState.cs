namespace EvviNo.WUA.Diagnostic.Business.DeviceStatus.State
{
	using System.Collections.Generic;
	using EvviNo.Hub.Common;
	using EvviNo.WUA.Diagnostic.Business.DeviceStatus.Helper;
	using VELVEREN.Win32.Agent.Entity.Diagnostic.Response;

	/// <summary>
	/// The state of the agent's Windows services, one entry per service.
	/// </summary>
	public class ServicesState : IState
	{
		private readonly IWindowsServiceStatus windowsServiceStatus;

		public ServicesState(IWindowsServiceStatus windowsServiceStatus)
		{
			this.windowsServiceStatus = windowsServiceStatus;
		}

		public Status Get()
		{
			return new Status
			{
				Name = "Services",
				Messages = windowsServiceStatus.GetServiceStatus(new List<string> { CommonConstants.WindowsServiceName, CommonConstants.HubHealthMonitoringServiceName, CommonConstants.DeemTelemtryServiceName }),
			};
		}
	}
}
