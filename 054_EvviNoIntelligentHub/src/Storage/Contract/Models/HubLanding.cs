/*
 * Models hub landing data: an app category with localized and encoded names, app ids and a self
 * link, and an app customization holding lists of configuration and customization values. HrefLink
 * wraps one href and is also used by VirtualAppApiResponse for its links.
 */
using System.Collections.Generic;

namespace EvviNo.IntelligentHub.Storage.Contract.Models
{
	#region AppCategory classes

	public class HubLandingAppCategory
	{
		public string Name { get; set; }
		public string LocalizedName { get; set; }
		public string EncodedName { get; set; }
		public List<string> AppIds { get; set; }
		public Links Links { get; set; }
	}

	public class Links
	{
		public HrefLink self { get; set; }
	}

	public class HrefLink
	{
		public string href { get; set; }
	}

	#endregion AppCategory classes

	#region HubLandingApp Classes

	public class HubLandingAppCustomization
	{
		public string Name { get; set; }
		public string Description { get; set; }
		public bool Internal { get; set; }
		public string CustomizationStatus { get; set; }
		public List<ConfigurationValue> ConfigurationValues { get; set; }
		public List<CustomizationValue> CustomizationValues { get; set; }
	}

	public class ConfigurationValue
	{
		public string Name { get; set; }
		/// <summary>
		/// Description is typed object, as is CustomizationValue.BundleId, so any value shape can
		/// be held.
		/// </summary>
		public object Description { get; set; }
		public string Value { get; set; }
	}

	public class CustomizationValue
	{
		public string CustomizationEntityType { get; set; }
		public string Identifier { get; set; }
		public object BundleId { get; set; }
		public string DisplayAlias { get; set; }
	}

	#endregion HubLandingApp Classes
}
