using Newtonsoft.Json;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract
{
	/// <summary>
	/// Encapsulate everything necessary to get external access token for an Application
	/// </summary>
	public class ExternalAccessTokenRequest
	{
		/// <summary>
		/// Bundle id of the app
		/// </summary>
		[JsonProperty(PropertyName="bundleId")]
		public string BundleId { get; set; }	

		/// <summary>
		/// External Access Token
		/// </summary>
		[JsonProperty(PropertyName="externalAccessToken")]
		public string ExternalAccessToken { get; set; }

		/// <summary>
		/// Mdm Udid
		/// </summary>
		[JsonProperty(PropertyName="mdmUdid")]
		public string MdmUdid { get; set; }
	}
}
