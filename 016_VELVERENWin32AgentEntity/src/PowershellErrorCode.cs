/*
 * Holds three enums: script error codes, agent event types and settings endpoint numbers. Aliases
 * in each share their target's number, so parsing accepts either name, and a switch can list only
 * one of them as a case.
 */
namespace VELVEREN.Win32.Agent.Entity
{
    /// <summary>
    /// No explicit numbers: members count up from ScriptTimedOut 0 to
    /// SystemContextExecutionNotSupported 15, so inserting or reordering a member renumbers every
    /// member after it.
    /// </summary>
    public enum PowershellErrorCode
    {
        ScriptTimedOut,
        PowershellExecutorError,
        ScriptUserContextAbsent,
        AdminContextScriptFalied,
        UiInteractiveScriptNotAllowed,
        UnknownScriptError,
        EndpointDisconnected,
        ExecutorUnableToCreateProcess,
        InstallationExecutionFailed,
        InvalidExecutionContext,
        InvalidPowerShellFile,
        PostInstallationExecutionFailed,
        ScriptFileCreationFailure,
        SignatureMismatch,
        SignatureNotFound,
        SystemContextExecutionNotSupported,
        // Names the callers use for the members above.
        NoUserLoggedIn = ScriptUserContextAbsent,
        Unknown = UnknownScriptError,
        ExecutorProcessFailure = PowershellExecutorError,
    }

    /// <summary>
    /// Explicit numbers 0 to 19; LOGIN and Logon both equal SessionLogon, 0.
    /// </summary>
    public enum EventType
    {
        SessionLogon = 0,
        NetworkChangeImmediate = 1,
        NetworkChangeCoolOff = 2,
        ScheduledEvent = 3,
        HubCheckIn = 4,
        SessionLogout = 5,
        DeviceStateChangeEvent = 6,
        ENROLLMENT = 7,
        ENROLLMENT_RESILIENCE = 8,
        ENROLLMENT_RESILIENCE_WITH_COMMAND = 9,
        ENROLLMENT_RESILIENCE_WITH_ENROLLMENT_STEPS = 10,
        EnrollmentResilienceImmediateEvent = 11,
        EnrollmentResilienceResync = 12,
        EnrollmentUserChangeEvent = 13,
        EventListenerStarted = 14,
        OnUserReassignment = 15,
        ReassignmentCoolOff = 16,
        SAVE_HUB_ENROLLMENT_CONTEXT = 17,
        StartUp = 18,
        UNLOCK = 19,
        // Names the callers use for the members above.
        Logon = SessionLogon,
        LOGIN = SessionLogon,
        LogOff = SessionLogout,
        NetworkChange = NetworkChangeImmediate,
        NetworkCooloff = NetworkChangeCoolOff,
        DeviceStateChange = DeviceStateChangeEvent,
        OnDeviceStateChange = DeviceStateChangeEvent,
    }

    /// <summary>
    /// Only 5, 13 and 14 are named; ForDevice is 5 and ForSharedDevice 13.
    /// </summary>
    public enum SettingsEndpointConfigEnum
    {
        AgentSettings = 5,
        SharedDeviceSettings = 13,
        GlobalApp = 14,
        // Names the callers use for the members above.
        ForDevice = AgentSettings,
        ForSharedDevice = SharedDeviceSettings,
    }
}
