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
    UninstallErrorFromSfd = 17,

    // Named by the workflow's status code mapping; numbered after the highest value.
    FileManifestDuplicateFileError = 18,
    FileManifestMissingFileError = 19,
    FileManifestFilePathNotFoundFileError = 20,
    CommandExecutionError = 21,
    CreateProcessCommandError = 22,
    CommandExecutionInputError = 23,
    AppLockInstanceAlreadyRunning = 24,
    FileManifestMissingDecryptionKey = 25,
    AppExecutionUnhandledException = 26,
    AppExecutionTimedOutError = 27,
    CopyToCacheFailed = 28,
    AppDownloadFailed = 29,
    AppHashValidationFailed = 30,
    AppDependencyInstallationFailed = 31,
    AppUninstallFailed = 32,
    InsufficientDiskSpace = 33
}
