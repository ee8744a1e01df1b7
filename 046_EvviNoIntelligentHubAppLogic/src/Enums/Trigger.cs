/*
 * Names the triggers for application state transitions, covering startup, readiness, version
 * checks, migration, enrollment, agent notification, logout, token and session failures, wipe and
 * invalid credentials.
 */
namespace EvviNo.IntelligentHub.App.Logic.Enums;


/// <summary>
/// Triggers responsible for state transitions.
/// </summary>
public enum Trigger
{
    ApplicationPreReady,

    ApplicationReady,

    ApplicationStarted,

    AuthenticateUser,

    Blacklisted,

    CheckVersionUpdate,

    DeviceStatusUnknown,

    DeviceStatusValid,

    Migrate,

    OobeFlow,

    NotifyAgent,

    CompleteEnrollment,

    VersionUpdated,

    ApplicationInitialized,

    Migrated,

    UserLoggingOut,

    TokenRefreshFailed,

    UserSessionExpired,

    EnterpriseWipe,

    InvalidCredentials
}
