/*
 * Wraps a reply in status, code and message strings, with the ResponseData payload and
 * string-keyed HrefLink entries in _links.
 */
using System.Collections.Generic;
using EvviNo.IntelligentHub.Storage.Contract.Models;

namespace EvviNo.IntelligentHub.App.Logic.ViewModels.Native
{
	public class VirtualAppApiResponse
	{
		public string status { get; set; }
		public string code { get; set; }
		public string message { get; set; }
		public ResponseData response { get; set; }
		public Dictionary<string, HrefLink> _links { get; set; }
	}
}
