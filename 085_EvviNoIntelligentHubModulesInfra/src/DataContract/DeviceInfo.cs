/*
 * Holds a device status string under the lowercase property name deviceStatus.
 */
namespace EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract
{
	public class DeviceInfo
	{
		public string deviceStatus { get; set; }
	}
}
