/*
 * Carries a status, a message, a numeric EULA content id and a launch URL string.
 */
namespace EvviNo.IntelligentHub.App.Logic.ViewModels.Native
{
	public class ActivateEntitlementResponse
	{
		public string status { get; set; }
		public string message { get; set; }
		public int eulaContentId { get; set; }
		public string launchUrl { get; set; }
	}
}
