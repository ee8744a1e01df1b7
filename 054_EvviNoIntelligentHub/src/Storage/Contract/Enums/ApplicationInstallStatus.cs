namespace EvviNo.IntelligentHub.Storage.Contract.Enums
{
	/// <summary>
	/// Enum for tracking application install status
	/// </summary>
	public enum ApplicationInstallStatus
	{
		/// <summary>
		/// New members belong at the end: an entity stores this enum as its underlying number, so
		/// reordering would change the meaning of stored rows.
		/// </summary>
		Unknown,
		Queued,
		Downloading,
		Downloaded,
		Installing,
		Running,
		Installed,
		Updating,
		Updated,
		Uninstalling,
		Uninstalled,
		Configuring,
		Configured,
		InstallFailed,
		DownloadFailed,
		CatastrophicFailure,
		StatusChanged,
		UninstallFailed,
		UninstallCatastrophicFailure,
		Waiting,
		Aborted,
		Pending,
		DownloadScheduled,
		InstallScheduled,
		PendingReboot,
		Deferred,
		AbortPending,
		Cancelled,
		Cancelling,
		Completed,
		Decoded,
		Decoding,
		DeployFailed,
		DownloadedWaiting,
		InstallingDependent,
		NotApplicable,
		NotInstalled,
		Paused,
		PreparedToDecode,
		ReadyToInstall,
		Removed,
		Retrying,
		RetryingUnInstall,
		StagingFailed,
		UninstallPending,
		UninstallProcessing,
		WaitingForNetwork,
		// Other spellings of the statuses above, used by the callers.
		FailedToInstall = InstallFailed,
		FailedToUnInstall = UninstallFailed,
		PendingReBoot = PendingReboot
	}
}
