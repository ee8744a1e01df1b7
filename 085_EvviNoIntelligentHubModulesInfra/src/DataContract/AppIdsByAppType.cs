/*
 * Groups application identifier strings under the JSON keys PUBLIC, INTERNAL and PURCHASED, one
 * list per app type.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract
{
	public class AppIdsByAppType
	{
		[JsonProperty(PropertyName = "PUBLIC")]
		public List<string> PublicApps { get; set; }

		[JsonProperty(PropertyName = "INTERNAL")]
		public List<string> InternalApps { get; set; }

		[JsonProperty(PropertyName = "PURCHASED")]
		public List<string> PurchasedApps { get; set; }
	}
}
