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
        FeatureDisabled,
        UserSetting,
        DsmFeatureIsDisabledOnServer,
        DsmWsDeviceInWf,
        SwitchToDsm,
        NotifyTrayAppSessionIdNullError,
        UnableToUpdateTrayAppError,
    }
}
