/*
 * Lists the actions enabled for the user. Each EnabledAction has a name, description, version,
 * icon and text shown before and after the action. It also has install status and type as strings,
 * and a links object whose install entry holds the install link.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using EvviNo.Hub.Sdk.GreenBox.DataContract;


namespace EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract
{
    public class EnabledActions
	{
		[JsonProperty("enabled_actions")]
		public List<EnabledAction> Actions { get; set; }
	}

    public class EnabledAction
	{
		[JsonProperty("name")]
		public string Name { get; set; }

		[JsonProperty("description")]
		public string Description { get; set; }

		[JsonProperty("version")]
		public string Version { get; set; }

		[JsonProperty("action_id")]
		public string ActionId { get; set; }

		[JsonProperty("icon_url")]
		public string IconUrl { get; set; }

		[JsonProperty("pre_text")]
		public string PreText { get; set; }

		[JsonProperty("post_text")]
		public string PostText { get; set; }

		[JsonProperty("install_status")]
		public string InstallStatus { get; set; }

		[JsonProperty("action_type")]
		public string ActionType { get; set; }

		[JsonProperty("_links")]
		public ActionLinks Links { get; set; }
	}

	/// <summary>
	/// Only the install link is mapped from _links.
	/// </summary>
	public class ActionLinks
	{
		[JsonProperty("install")]
		public LinkHref Install { get; set; }
	}
}
