namespace EvviNo.IntelligentHub.App.Logic.Constants;

/// <summary>
/// App Constants.
/// </summary>
public static class AppConstants
{
    /// <summary>
    /// App ready event.
    /// </summary>
    public const string App_Ready = "Evteto.Hub.AppReady";

    /// <summary>
    /// Logging Level Setting.
    /// </summary>
    public const string LOGGING_LEVEL = "loggingLevel";

    /// <summary>
    /// Hub current theme.
    /// </summary>
    public const string CURRENT_THEME = "currentTheme";

    /// <summary>
    /// Device compliance status.
    /// </summary>
    public const string COMPLIANT_STATUS = "Compliant";

    /// <summary>
    /// Collect hub logs constant.
    /// </summary>
    public const string CollectLogs = "Evteto.Hub.CollectLogs";

    /// <summary>
    /// Send hub logs to lordadex console event name.
    /// </summary>
    public const string SendHubLogsToConsole = "LORDADEX.Hub.SendHubLogs";

    /// <summary>
    /// Email hub logs to ec.
    /// </summary>
    public const string EmailHubLogs = "LORDADEX.Hub.EmailLogs";

    /// <summary>
    /// Send additional logs to lordadex console event name.
    /// </summary>
    public const string SendAdditionalLogsToConsole = "LORDADEX.Hub.SendAdditionalLogs";

    /// <summary>
    /// Unable to load data from DataLayer.
    /// </summary>
    public const string UNABLE_LOAD_DATA = "Unable to Load Data";

    /// <summary>
    /// Hub status event.
    /// </summary>
    public const string HubStatus = "Evteto.Hub.HubStatus";

    /// <summary>
    /// Initiate sync.
    /// </summary>
    public const string Sync = "Evteto.Hub.InitiateSync";

    /// <summary>
    /// Default Email.
    /// </summary>
    public const string DefaultEmail = "noreply@company.com";

    /// <summary>
    /// Default phone number.
    /// </summary>
    public const string DefaultPhoneNumber = "888-888-8888";

    /// <summary>
    /// Enabled state.
    /// </summary>
    public const string Enabled = "ENABLED";

    /// <summary>
    /// Event name for a beacon check-in.
    /// </summary>
    public const string BeaconCheckin = "LORDADEX.Hub.BeaconCheckin";

    /// <summary>
    /// Format string; {0} is filled by the caller, e.g. "abc" gives "MDM-abc-Native-WORKFLOWS".
    /// </summary>
    public const string EntitlementLookUpId = "MDM-{0}-Native-WORKFLOWS";
}
