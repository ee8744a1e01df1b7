/*
 * Holds optional app data: client types, default launch client, reset and per-app password flags,
 * a pool name and supported protocols.
 */
using System.Collections.Generic;

namespace EvviNo.IntelligentHub.Storage.Contract.Models
{
	public class OptionalAppInfo
	{
		public List<string> clientTypes { get; set; }
		public string defaultLaunchClient { get; set; }
		public bool resetAllowed { get; set; }
		public bool usePerAppPassword { get; set; }
		public string poolName { get; set; }
		public List<string> supportedPoolProtocols { get; set; }
	}
}
