namespace VELVEREN.Win32.Agent.Entity
{
    public enum PowershellErrorCode
    {
        ScriptTimedOut,
        PowershellExecutorError,
        ScriptUserContextAbsent,
        AdminContextScriptFalied,
        UiInteractiveScriptNotAllowed,
        UnknownScriptError
    }

    public enum EventType
    {
        SessionLogon = 0,
        NetworkChangeImmediate = 1,
        NetworkChangeCoolOff = 2,
        ScheduledEvent = 3,
        HubCheckIn = 4,
        SessionLogout = 5,
        DeviceStateChangeEvent = 6
    }

    public enum SettingsEndpointConfigEnum
    {
        AgentSettings = 5,
        SharedDeviceSettings = 13
    }
}
