/*
 * Holds one resource-action result returned by the server, mapped from the JSON fields "uuid" and
 * "status".
 */
using Newtonsoft.Json;

namespace EvviNo.Hub.DeviceManagementResources.DeviceResourceAction.Entities
{
	public class DeviceResourceAction
	{
		[JsonProperty("uuid")]
		public string ResourceIdentifier { get; set; }
		[JsonProperty("status")]
		public string Status { get; set; }
	}
}
