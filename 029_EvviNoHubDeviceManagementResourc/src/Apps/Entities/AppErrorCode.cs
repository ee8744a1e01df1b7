/*
 * App error codes start at 1, so default(AppErrorCode) matches no member, and the value 8 is
 * skipped between InstallFailed and InstallBlocked.
 */
namespace EvviNo.Hub.DeviceManagementResources.Apps.Entities;

public enum AppErrorCode
{
    AppUninitialized = 1,
    QueuedForInstall = 2,
    DownloadInProgress = 3,
    InstallInProgress = 4,
    Installed = 5,
    MetadataFailed = 6,
    InstallFailed = 7,
    InstallBlocked = 9,
    MetaDataBlocked = 10,
    SfdNotInstalled = 11,
    NoApplicationToInstall = 12,
    AppOverrideApiFailed = 13,
    ErrorFromSfd = 14,
    AppPendingDueToBlockingApp = 15,
    AppUserContextAbsent = 16,
    UninstallErrorFromSfd = 17
}
