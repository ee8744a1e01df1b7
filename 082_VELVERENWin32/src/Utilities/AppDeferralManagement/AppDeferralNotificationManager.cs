/*
 * Builds and sends a toast telling the user that an application run is deferred, then returns the
 * result code the IPC peer sends back. Header and body come from custom text when given, otherwise
 * from localized resource strings chosen by remaining deferrals and deadline. Either way,
 * placeholders such as {AppName} and {DeferralCount} are filled in by FormatAppDeferralString.
 * When either custom text is missing, the logged-in user's language sets the culture, falling back
 * to the current UI culture. Failures while building or sending are logged and reported as
 * UnknownError.
 */
using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.Agent.Entity.Ipc;
using VELVEREN.Win32.Agent.Entity.Notification;
using VELVEREN.Win32.ProjectResources;
using VELVEREN.Win32.Utilities;
using VELVEREN.Win32.Utilities.GenericHelper;
using VELVEREN.Win32.Utilities.Notification;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.Globalization;
using System.Threading.Tasks;
using EvviNo.Hub.Win32Agent.Common.FuncResult;
using EvviNo.Hub.Win32Agent.Common.Util;

namespace VELVEREN.Win32.Utilities.AppDeferralManagement;

/// <inheritdoc/>
public class AppDeferralNotificationManager : IManageAppDeferralNotifications
{
    public const string FormatStrAppName = "{AppName}";

    public const string FormatStrDateTime = "{DateTime}";

    public const string FormatStrTimeAndDay = "{TimeAndDay}";

    public const string FormatStrDeferralCount = "{DeferralCount}";

    /// <summary>
    /// Remaining counts above this are shown as NA and select the deadline-only default message.
    /// </summary>
    public const uint MAX_DEFERRALS = 10;

    private readonly IIpcHelper ipcHelper;
    private readonly IHelper helper;
    private readonly ILogger<AppDeferralNotificationManager> logger;

    public AppDeferralNotificationManager(IIpcHelper ipcHelper, IHelper helper, ILogger<AppDeferralNotificationManager> logger)
    {
        Enforce.NotNull(ipcHelper, nameof(ipcHelper));
        Enforce.NotNull(logger, nameof(logger));
        this.ipcHelper = ipcHelper;
        this.helper = helper;
        this.logger = logger;
    }

    /// <inheritdoc/>
    public async Task<ResultErrorCode> AlertAppDeferralNotificationAsync(string appName, string operationId, uint remainingDeferrals, DateTime deadline, (string header, string message) customTxt)
    {
        logger.LogInformation("Alert App Deferral - Remaining Deferrals: {remainingDeferrals} - Deadline: {deadline} - Header: {customTxt.header} - Message: {customTxt.message}", remainingDeferrals, deadline, customTxt.Item1, customTxt.Item2);
        try
        {
            // The text shows the deadline in local time; the deferral data below is built from the
            // value as passed in.
            DateTime deadlineLocal = deadline.ToLocalTime();

            // Get provisioned culture, since notifications are presented to the user.
            CultureInfo culture = string.IsNullOrEmpty(customTxt.header) || string.IsNullOrEmpty(customTxt.message)
                ? await GetUserCultureAsync().ConfigureAwait(false)
                : CultureInfo.CurrentUICulture;

            // Send appdeferral notification
            var ipcData = new IpcEntity
            {
                IpcTypes = IpcTypes.AppExecAlertDeferral,
                RequestObject = new Toast
                {
                    ApplicationId = "com.example.windowsprotectionagent",
                    ClearPreviousNotification = true,
                    Group = "AppExecDeferralNotificationGroup",
                    Tag = operationId,
                    Header = GetNotificationHeader(customTxt.header, appName, remainingDeferrals, deadlineLocal, culture),
                    IsPersistenceRequired = false,
                    SuppressPopup = false,
                    Text = GetNotificationMessageBody(customTxt.message, appName, remainingDeferrals, deadlineLocal, culture),
                    AppDeferralData = new AppDeferralNotificationInfo
                    {
                        OperationId = operationId,
                        Deadline = new DateTimeOffset(deadline),
                        RemainingDeferrals = remainingDeferrals,
                    },
                },
            };
            // The peer replies with a JSON result code, which is deserialized and returned
            // unchanged.
            var ipcResponse = await ipcHelper.DelegateToIpcAsync(ipcData).ConfigureAwait(false);
            return JsonConvert.DeserializeObject<ResultErrorCode>(ipcResponse.Response.ToString());
        }
        catch (Exception ex)
        {
            logger.LogError("Error while sending alert notification, Reason : {ex} ", ex);
            // Covers exceptions from formatting, from the IPC call and from deserializing the
            // reply.
            return ResultErrorCode.UnknownError;
        }
    }

    /// <inheritdoc/>
    public string FormatAppDeferralString(string format, string appName, uint remainingDeferrals, DateTime deadline)
    {
        // Each placeholder is replaced in turn, and one absent from the format is simply not
        // found; a null format throws here.
        format = format.Replace(FormatStrAppName, appName);
        // {DateTime} uses the invariant culture's general short date and time pattern, whatever
        // culture was chosen.
        format = format.Replace(FormatStrDateTime, deadline.ToString("g", CultureInfo.InvariantCulture));
        // In an en-US thread culture, a deadline at 3 PM today gives "3:00 PM, today", tomorrow
        // gives ", tomorrow", and any other day appends its short date; these use the thread
        // culture, not the culture parameter.
        format = format.Replace(FormatStrTimeAndDay, $"{deadline.ToShortTimeString()}{(deadline.Date == DateTime.Now.Date ? ", today" : deadline.Date == DateTime.Now.Date.AddDays(1) ? ", tomorrow" : ", " + deadline.ToShortDateString())}");
        // With MAX_DEFERRALS of 10, a count of 11 prints "NA" and 10 prints "10".
        format = format.Replace(FormatStrDeferralCount, remainingDeferrals > MAX_DEFERRALS ? "NA" : remainingDeferrals.ToString());
        return format;
    }

    private string GetNotificationHeader(string customHeaderTxt, string appName, uint remainingDeferrals, DateTime deadline, CultureInfo culture)
    {
        // A non-empty custom header takes priority; otherwise the default header resource is read
        // in the given culture.
        string headerFormat = string.IsNullOrEmpty(customHeaderTxt) ? GlobalizationResource.GetString("AppDeferralDefaultHeader", culture) : customHeaderTxt;
        return FormatAppDeferralString(headerFormat, appName, remainingDeferrals, deadline);
    }

    private string GetNotificationMessageBody(string customMessageTxt, string appName, uint remainingDeferrals, DateTime deadline, CultureInfo culture)
    {
        // Generate non-custom body if one is not provided.
        if (string.IsNullOrEmpty(customMessageTxt))
        {
            string resourceKey;
            // A zero count or a deadline already passed selects the final message, and the
            // deadline shown becomes 30 minutes from now.
            if (remainingDeferrals == 0 || deadline <= DateTime.Now)
            {
                resourceKey = "AppDeferralDefaultFinalMessage";
                deadline = DateTime.Now.AddMinutes(30);
            }
            else if (remainingDeferrals > MAX_DEFERRALS)
            {
                resourceKey = "AppDeferralDefaultMessageDeadlineOnly";
            }
            else
            {
                resourceKey = "AppDeferralDefaultMessageWithRemaining";
            }

            // The resource string is formatted with the same placeholders as custom text.
            return FormatAppDeferralString(GlobalizationResource.GetString(resourceKey, culture), appName, remainingDeferrals, deadline);
        }

        // Non-empty output clears the default action center content. Formatting should only occur for custom body as an empty string will clear the default content.
        return FormatAppDeferralString(customMessageTxt, appName, remainingDeferrals, deadline);
    }

    private async Task<CultureInfo> GetUserCultureAsync()
    {
        // Don't rely on thread culture for toast notifications. Toasts are presented by a Windows service,
        // and its current UI culture does not represent the end user's chosen language.
        CultureInfo fallbackCulture = CultureInfo.CurrentUICulture; // never returns a neutral culture
        string languageCode;
        try
        {
            // An exception from the language lookup leads to the fallback culture instead of
            // propagating.
            languageCode = await helper.GetCurrentUserLanguageAsync().ConfigureAwait(false);
        }
        catch (Exception ex)
        {
            logger.LogWarning(ex, "Failed to get logged-in user language; falling back to current UI culture: {CultureName}", fallbackCulture.Name);
            return fallbackCulture;
        }

        // Null, empty and whitespace-only codes all fall back.
        if (string.IsNullOrWhiteSpace(languageCode))
        {
            logger.LogWarning("Could not determine logged-in user language; falling back to current UI culture: {CultureName}", fallbackCulture.Name);
            return fallbackCulture;
        }

        try
        {
            // Accepts specific names like "fr-FR" or neutral ones like "de", and throws
            // CultureNotFoundException for unknown names.
            return CultureInfo.GetCultureInfo(languageCode);
        }
        catch (CultureNotFoundException ex)
        {
            logger.LogWarning(ex, "Invalid logged-in user language code: {LanguageCode}; falling back to current UI culture: {CultureName}", languageCode, fallbackCulture.Name);
            return fallbackCulture;
        }
    }
}
