/*
 * Names a resource by UUID, type and name, and lists its LaunchUrl entries, each carrying
 * QueryParams.
 */
using System.Collections.Generic;

namespace EvviNo.IntelligentHub.App.Logic.ViewModels.Native
{
	public class ResponseData
	{
		public string resourceUUID { get; set; }
		public string resourceType { get; set; }
		public string resourceName { get; set; }
		public List<LaunchUrl> launchURLs { get; set; }
	}
}
