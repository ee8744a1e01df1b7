namespace EvviNo.Hub.Win32Agent.Common.FuncResult
{
    /// <summary>
    /// Outcome codes of the agent's operations (also sent between the agent's processes as their names).
    /// </summary>
    public enum ResultErrorCode
    {
        None,
        Success,
        Unknown,
        UnknownError,
        General,
        InvalidOperation,
        Unauthorized,
        DeviceNotAuthorized,
        NotFoundOnServer,
        Blocked,
        EmptyResource,
        MarkToSkip,
        UserSetting,
        DsmFeatureIsDisabledOnServer,
        DsmWsDeviceInWf,
        NotifyTrayAppSessionIdNullError,
        UnableToUpdateTrayAppError,
        // Names the callers use for the server's answer that the device is managed through DSM (the workflow
        // entitlements answer it, the DSM scheduler and the system tasks switch to DSM on it).
        FeatureDisabled = MarkToSkip,
        SwitchToDsm = MarkToSkip,
    }
}
