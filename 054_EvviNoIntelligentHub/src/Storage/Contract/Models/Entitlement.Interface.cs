/*
 * Declares the rest of Entitlement's settable state: install details, approval and management
 * flags, launch and action URLs, client type flags and an MDM info map. Most of these fields take
 * part in Entitlement.Equals, but BundleId and ResetDesktopUrl do not.
 */
using EvviNo.IntelligentHub.Storage.Contract.Enums;
using System;
using System.Collections.Generic;

namespace EvviNo.IntelligentHub.Storage.Contract.Models
{
	public partial class Entitlement
	{
		/// <summary>
		/// Starts at DateTimeOffset.MinValue because the value type cannot be null, so an
		/// entitlement with no install date set holds MinValue, and ToString prints it as such.
		/// </summary>
		public DateTimeOffset InstallDate { get; set; } = DateTimeOffset.MinValue;
		public string InstallMessage { get; set; }
		public bool Beta { get; set; }
		public string ApprovalMessage { get; set; }
		public bool ApprovalRequired { get; set; }
		public bool ApprovalRequiredForMdmApp { get; set; }
		public bool JustificationRequiredForAppApproval { get; set; }
		public bool MgmtRequired { get; set; }
		public bool Visible { get; set; }
		public bool Thinapp { get; set; }
		public bool ThinappPackage { get; set; }
		public string BundleId { get; set; }
		public string AppLaunchUrlsV2 { get; set; }
		public string HorizonMultiCloudAppLaunchUrls { get; set; }
		public string TitanAppLaunchUrls { get; set; }
		public string AppsInPackageUrl { get; set; }
		public int FavoriteOrder { get; set; }
		public string InstallUrl { get; set; }
		public string UninstallUrl { get; set; }
		public string AppDetailsUrl { get; set; }
		public string FavoritesUrl { get; set; }
		public string LaunchUrl { get; set; }
		public Dictionary<string, object> MdmAdditionalInfo { get; set; }
		public string DefaultLaunchClient { get; set; }
		public bool ClientTypeNative { get; set; }
		public bool ClientTypeBrowser { get; set; }
		public bool IsResetAllowed { get; set; }
		public string ResetDesktopUrl { get; set; }
		public bool DesiredStateManagement { get; set; }
	}
}
