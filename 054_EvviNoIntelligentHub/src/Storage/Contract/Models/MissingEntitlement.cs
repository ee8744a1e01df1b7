/*
 * Stores install state for an app identified by family and full name ids, with the same status,
 * progress and flag fields as Entitlement but no catalogue URLs. Completed uses the same status
 * set as Entitlement. Equals is not overridden, so instances compare by reference.
 */
using EvviNo.IntelligentHub.Storage.Contract.Enums;
using System;
using System.ComponentModel.DataAnnotations;

namespace EvviNo.IntelligentHub.Storage.Contract.Models
{
	public class MissingEntitlement
	{
		[Key]
		public int Id { get; set; }

		public bool ActiveInstall { get; set; }
		public string FamilyNameId { get; set; }
		public string FullNameId2 { get; set; }
		public string InstallStatus { get; set; }
		public bool MdmManagedAutoDeployed { get; set; }
		public string Name { get; set; }
		public string PackageFamilyName { get; set; }
		public bool ShowInHistory { get; set; }
		public ApplicationInstallStatus Status { get; set; }
		public string SubType { get; set; }
		public string Type { get; set; }
		public string Version { get; set; }
		public string VersionHash { get; set; }
		public bool UserInstalled { get; set; }
		public bool AssumeManaged { get; set; }
		public bool HideNotification { get; set; }
		public int DownloadProgress { get; set; }
		public long Size { get; set; }
		/// <summary>
		/// Starts at DateTimeOffset.MinValue, so an unset install date is a known value, and
		/// ToString prints it as such.
		/// </summary>
		public DateTimeOffset InstallDate { get; set; } = DateTimeOffset.MinValue;

		public override string ToString()
		{
			return $"FamilyNameId : {FamilyNameId}, FullNameId2 : {FullNameId2}, Name: {Name} Version : {Version}, Installed : {InstallStatus}, " +
				   $"Status : {Status.ToString()}, InstallDate {InstallDate.ToString()} HideNotif: {HideNotification} DownLoadProgress: {DownloadProgress} Size: {Size}";
		}

		public bool Completed()
		{
			return Status.IsEntitlementCompleted();
		}
	}
}
