/*
 * Decides whether an install status counts as finished for an entitlement. Entitlement.Completed
 * and MissingEntitlement.Completed both call it, so a change here alters both types.
 */
namespace EvviNo.IntelligentHub.Storage.Contract.Enums
{
	public static class ApplicationInstallStatusExtensions
	{
		public static bool IsEntitlementCompleted(this ApplicationInstallStatus status)
		{
			// True for exactly twelve statuses, which include scheduled, pending reboot and
			// deferred states as well as outcomes. Every status not listed returns false, so a
			// member added to the enum counts as unfinished until it is listed here.
			return status == ApplicationInstallStatus.CatastrophicFailure ||
			       status == ApplicationInstallStatus.DownloadFailed ||
			       status == ApplicationInstallStatus.Installed ||
			       status == ApplicationInstallStatus.InstallFailed ||
			       status == ApplicationInstallStatus.Uninstalled ||
			       status == ApplicationInstallStatus.UninstallFailed ||
			       status == ApplicationInstallStatus.UninstallCatastrophicFailure ||
			       status == ApplicationInstallStatus.DownloadScheduled ||
			       status == ApplicationInstallStatus.InstallScheduled ||
			       status == ApplicationInstallStatus.PendingReboot ||
			       status == ApplicationInstallStatus.Deferred ||
			       status == ApplicationInstallStatus.Aborted;
		}
	}
}
