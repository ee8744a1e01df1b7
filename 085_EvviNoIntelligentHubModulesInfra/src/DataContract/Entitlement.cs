/*
 * Shape of an entitlement listing. The root carries device info, an embedded section with
 * bookmarks, entitlements and categories, untyped links, and a set of load-state flags. Bookmarks
 * and entitlements share one entry type, EntitlementWeb, which describes a single app with its
 * install state, approval rules, launch data and pending license agreement. Most members use the
 * same lowercase form as the data keys.
 */
using System;
using System.Collections.Generic;
using EvviNo.IntelligentHub.Storage.Contract.Models;
using System.Runtime.Serialization;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract
{
	public class EntitlementRootobject
	{
		[DataMember(Name = "deviceInfo")]
		public DeviceInfo deviceInfo { get; set; }
		[DataMember(Name = "_embedded")]
		public Embedded _embedded { get; set; }
		/// <summary>
		/// Typed as object, so a links value of any shape can be held without a fixed class.
		/// </summary>
		[DataMember(Name = "_links")]
		public Object _links { get; set; }
		/// <summary>
		/// These flags carry no DataMember attribute, so they go by their own names; each defaults
		/// to false.
		/// </summary>
		public bool allEntitlementsLoaded { get; set; }
		public bool allProfilesLoaded { get; set; }
		public bool allWorkflowsLoaded { get; set; }
		public bool bookmarkOrderSet { get; set; }
		public bool loadFromDbFailed { get; set; }
		public bool userIdMismatch { get; set; }
	}

	public class Embedded
	{
		/// <summary>
		/// Bookmarks use the same entry type as entitlements.
		/// </summary>
		public EntitlementWeb[] bookmarks { get; set; }
		public EntitlementWeb[] entitlements { get; set; }
		public AppCategory[] categories { get; set; }
	}

	public class EntitlementWeb
	{
		public string appId { get; set; }
		public string approvalMessage { get; set; }
		public bool approvalRequired { get; set; }
		public bool approvalRequiredForMdmApp { get; set; }
		public bool beta { get; set; }
		public string bundleId { get; set; }
		public bool favorite { get; set; }
		public string installMessage { get; set; }
		public string installStatus { get; set; }
		public bool justificationRequiredForAppApproval { get; set; }
		public bool mdmManagedAutoDeployed { get; set; }
		public bool mgmtRequired { get; set; }
		public string name { get; set; }
		public OptionalAppInfo optionalAppInfo { get; set; }
		public bool perDeviceActivationRequired { get; set; }
		/// <summary>
		/// Typed as object, so its shape is not fixed here, while HubLandingV4.Entitlement types
		/// price as a string.
		/// </summary>
		public Object price { get; set; }
		/// <summary>
		/// A long here, while HubLandingV4.Entitlement uses an int for size.
		/// </summary>
		public long size { get; set; }
		public string subType { get; set; }
		public bool thinapp { get; set; }
		public bool thinappPackage { get; set; }
		public string type { get; set; }
		public string workflowType { get; set; }
		public bool useLanvarenBrowser { get; set; }
		public bool visible { get; set; }
		public string version { get; set; }
		public string versionHash { get; set; }
		public string packageFamilyName { get; set; }
		public bool UserInstalled { get; set; }
		public bool AssumeManaged { get; set; }
		public string appLaunchUrlsV2 { get; set; }
		public string horizonMultiCloudAppLaunchUrls { get; set; }
		public string titanAppLaunchUrls { get; set; }
		public string appsInPackage { get; set; }
		public string favorites { get; set; }
		public string defaultLaunchClient { get; set; }
		public bool desiredStateManagementEnabled { get; set; }
		[DataMember(Name = "Link")]
		public Link _links { get; set; }
		[DataMember(Name = "pendingEULA")]
		public PendingEula pendingEULA { get; set; }
		/// <summary>
		/// Free-form extra data keyed by name; the values stay as untyped objects.
		/// </summary>
		[DataMember(Name = "mdmAdditionalInfo")]
		public Dictionary<string, object> MdmAdditionalInfo { get; set; }
	}
}
