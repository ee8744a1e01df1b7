/*
 * Reply holding one external id string, read from the externalId JSON key.
 */
using Newtonsoft.Json;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract
{
	public class ExternalIdResponse
	{
		/// <summary>
		/// External Id
		/// </summary>
		[JsonProperty(PropertyName="externalId")]
		public string ExternalId { get; set; }
	}
}
