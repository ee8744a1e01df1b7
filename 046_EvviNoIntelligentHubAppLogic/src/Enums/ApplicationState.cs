/*
 * Lists application lifecycle and session states, from startup and initialization through
 * readiness to logout, wipe, expiry and credential failures.
 */
namespace EvviNo.IntelligentHub.App.Logic.Enums;

/// <summary>
/// Application states.
/// </summary>
public enum ApplicationState
{
    Unknown,

    ApplicationStartup,

    ApplicationInitialized,

    ApplicationPreReady,

    ApplicationReady,

    Blacklisted,

    CheckForVersionUpdate,

    DeviceStatusUnknown,

    DeviceStatusValid,

    Oobe,

    EnrollmentCompleted,

    VersionUpdated,

    Migrate,

    LogOut,

    TokenRefreshFailed,

    UserSessionExpired,

    EnterpriseWipe,

    InvalidCredentials
}
