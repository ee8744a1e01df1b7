/*
 * Describes one launch option: a context, a URL, a URL handler and its QueryParams.
 */
namespace EvviNo.IntelligentHub.App.Logic.ViewModels.Native
{
	public class LaunchUrl
	{
		public string launchContext { get; set; }
		public string url { get; set; }
		public string urlHandler { get; set; }
		public QueryParams queryParams { get; set; }
	}
}
