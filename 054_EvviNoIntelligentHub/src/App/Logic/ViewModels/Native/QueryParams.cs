/*
 * Holds the query parameters for a launch URL: clientType and NPAPISupported are string maps, and
 * the rest, ttl included, are plain strings.
 */
using System.Collections.Generic;

namespace EvviNo.IntelligentHub.App.Logic.ViewModels.Native
{
	public class QueryParams
	{
		public Dictionary<string, string> clientType { get; set; }
		public Dictionary<string, string> NPAPISupported { get; set; }
		public string dest { get; set; }
		public string resourceUuid { get; set; }
		public string ttl { get; set; }
		public string chainedauthMethods { get; set; }
	}
}
