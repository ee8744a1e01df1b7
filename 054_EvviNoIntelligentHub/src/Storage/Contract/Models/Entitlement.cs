/*
 * Defines an entitlement's stored identity and install state, joined by the partial members in the
 * other file. Completed passes Status to IsEntitlementCompleted, IsLaunchable tests the type
 * constants and the status, and ToString prints a one-line summary. Equals compares the catalogue
 * fields by value while skipping Id and progress fields. GetHashCode keys on Name alone, which
 * keeps it consistent with Equals.
 */
using EvviNo.IntelligentHub.Storage.Contract.Enums;
using Newtonsoft.Json;
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;

namespace EvviNo.IntelligentHub.Storage.Contract.Models
{
	public partial class Entitlement
	{
		/// <summary>
		/// IsLaunchable matches this ordinally and case-sensitively, together with
		/// InternalAppSubType.
		/// </summary>
		public const string NativeAppType = "NATIVE";
		public const string InternalAppSubType = "INTERNAL";

		/// <summary>
		/// Marks Id as the entity key. Equals ignores it, so two rows with different Ids can still
		/// be equal.
		/// </summary>
		[Key]
		public int Id { get; set; }

		public bool ActiveInstall { get; set; }

		public string AppId { get; set; }

		public int AttemptCount { get; set; }
		public string IconPath { get; set; }
		public string IconUrl { get; set; }
		public string InstallStatus { get; set; }
		public bool MdmManagedAutoDeployed { get; set; }
		public string Name { get; set; }
		public string PackageFamilyName { get; set; }
		public bool ShowInHistory { get; set; }
		/// <summary>
		/// Status drives Completed and IsLaunchable but is left out of Equals, while the
		/// InstallStatus string is compared.
		/// </summary>
		public ApplicationInstallStatus Status { get; set; }
		public string SubType { get; set; }
		public string Type { get; set; }
		public string WorkflowType { get; set; }

		public string Version { get; set; }

		public string VersionHash { get; set; }

		public bool UserInstalled { get; set; }
		public bool AssumeManaged { get; set; }
		public bool HideNotification { get; set; }
		public int DownloadProgress { get; set; }
		public long Size { get; set; }
		public bool Favorite { get; set; }

		public override string ToString()
		{
			// Omits Id and AppId. InstallDate and DesiredStateManagement come from the other
			// partial file.
			return $"VersionHash : {VersionHash}, PFN : {PackageFamilyName}, Name: {Name} Version : {Version}, Installed : {InstallStatus}, AutoDeployed: {MdmManagedAutoDeployed} " +
				   $"Status : {Status.ToString()}, InstallDate {InstallDate.ToString()} HideNotif: {HideNotification} DownLoadProgress: {DownloadProgress} Size: {Size} DSM: {DesiredStateManagement}";
		}

		public bool Completed()
		{
			return Status.IsEntitlementCompleted();
		}

		public override bool Equals(object obj)
		{
			// A null or non-Entitlement argument leaves ent null and returns false. String.Equals
			// is ordinal and treats two nulls as equal.
			Entitlement ent = obj as Entitlement;
			// Bools and FavoriteOrder are compared by their ToString text, which gives the same
			// result as a direct comparison. MdmAdditionalInfo is compared as JSON text, so its
			// contents count rather than its reference. Id, AppId, ActiveInstall, AttemptCount,
			// IconPath, PackageFamilyName, ShowInHistory, Status, UserInstalled, AssumeManaged,
			// HideNotification, DownloadProgress, Size, InstallDate, BundleId and ResetDesktopUrl
			// are not compared, so progress updates leave two entitlements equal.
			if (ent != null
				&& String.Equals(Name, ent.Name)
				&& String.Equals(Type, ent.Type)
				&& String.Equals(SubType, ent.SubType)
				&& String.Equals(WorkflowType, ent.WorkflowType)
				&& String.Equals(Favorite.ToString(), ent.Favorite.ToString())
				&& String.Equals(FavoriteOrder.ToString(), ent.FavoriteOrder.ToString())
				&& String.Equals(InstallUrl, ent.InstallUrl)
				&& String.Equals(UninstallUrl, ent.UninstallUrl)
				&& String.Equals(FavoritesUrl, ent.FavoritesUrl)
				&& String.Equals(LaunchUrl, ent.LaunchUrl)
				&& String.Equals(AppLaunchUrlsV2, ent.AppLaunchUrlsV2)
				&& String.Equals(HorizonMultiCloudAppLaunchUrls, ent.HorizonMultiCloudAppLaunchUrls)
				&& String.Equals(TitanAppLaunchUrls, ent.TitanAppLaunchUrls)
				&& String.Equals(AppsInPackageUrl, ent.AppsInPackageUrl)
				&& String.Equals(AppDetailsUrl, ent.AppDetailsUrl)
				&& String.Equals(DefaultLaunchClient, ent.DefaultLaunchClient)
				&& String.Equals(ClientTypeBrowser.ToString(), ent.ClientTypeBrowser.ToString())
				&& String.Equals(ClientTypeNative.ToString(), ent.ClientTypeNative.ToString())
				&& String.Equals(IsResetAllowed.ToString(), ent.IsResetAllowed.ToString())
				&& String.Equals(InstallMessage, ent.InstallMessage)
				&& String.Equals(Beta.ToString(), ent.Beta.ToString())
				&& String.Equals(Thinapp.ToString(), ent.Thinapp.ToString())
				&& object.Equals(ThinappPackage, ent.ThinappPackage)
				&& String.Equals(ApprovalRequired.ToString(), ent.ApprovalRequired.ToString())
				&& String.Equals(ApprovalRequiredForMdmApp.ToString(), ent.ApprovalRequiredForMdmApp.ToString())
				&& String.Equals(JustificationRequiredForAppApproval.ToString(), ent.JustificationRequiredForAppApproval.ToString())
				&& String.Equals(ApprovalMessage, ent.ApprovalMessage)
				&& String.Equals(Version, ent.Version)
				&& String.Equals(VersionHash, ent.VersionHash)
				&& String.Equals(MdmManagedAutoDeployed.ToString(), ent.MdmManagedAutoDeployed.ToString())
				&& String.Equals(MgmtRequired.ToString(), ent.MgmtRequired.ToString())
				&& String.Equals(Visible.ToString(), ent.Visible.ToString())
				&& String.Equals(DesiredStateManagement.ToString(), ent.DesiredStateManagement.ToString())
				&& String.Equals(IconUrl, ent.IconUrl)
				&& String.Equals(InstallStatus, ent.InstallStatus)
				&& String.Equals(JsonConvert.SerializeObject(MdmAdditionalInfo), JsonConvert.SerializeObject(ent.MdmAdditionalInfo)))
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Hashes only Name, which Equals compares, so equal entitlements get equal hashes
		/// whatever their Ids.
		/// </summary>
		public override int GetHashCode()
		{
			return (this.Name ?? string.Empty).GetHashCode();
		}

		public bool IsLaunchable
		{
			get
			{
				// Example: Type NATIVE and SubType INTERNAL with Status Installed or
				// UninstallFailed gives true. Status InstallFailed, or Type native in lower case,
				// gives false.
				bool isWindowsNativeLaunchable = String.Equals(Type, NativeAppType, StringComparison.Ordinal) &&
												 String.Equals(SubType, InternalAppSubType, StringComparison.Ordinal) &&
												 (Status == ApplicationInstallStatus.Installed ||
												  Status == ApplicationInstallStatus.UninstallFailed ||
												  Status == ApplicationInstallStatus.UninstallCatastrophicFailure);
				return isWindowsNativeLaunchable;
			}
		}
	}
}
