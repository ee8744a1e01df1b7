/*
 * Builds toast notification XML documents from Toast requests received over IPC and shows them
 * through the injected toast handler. Each kind of notification gets its own callbacks for
 * activation, dismissal and failure. ProcessRequest is the entry point: it deserializes the
 * request and routes it by the toast's Group and IsPersistenceRequired flag to the reboot, app
 * deferral, user switch, reassignment failure or plain action center builder. Every builder starts
 * from CreateToastDocument and then appends its own inputs and buttons. User choices leave as IPC
 * calls to the system process, as a published deferral event, or through delegates the caller
 * supplies. Selection ids written into the XML must match the strings the activation callbacks
 * compare against.
 */
namespace EvviNo.Hub.Win32Agent.UserProcess.Business.Handlers
{
    using System;
    using System.Linq;
    using VELVEREN.Win32.Agent.Entity.Ipc;
    using VELVEREN.Win32.Agent.Entity.Notification;
    using VELVEREN.Win32.ProjectResources;
    using VELVEREN.Win32.Utilities;
    using VELVEREN.Win32.Utilities.GenericHelper;
    using VELVEREN.Win32.Utilities.Notification;
    using Microsoft.Extensions.Logging;
    using Newtonsoft.Json;
    using EvviNo.Hub.Win32Agent.ClientCommunication.Client;
    using EvviNo.Hub.Win32Agent.Common;
    using EvviNo.Hub.Win32Agent.Common.Util;
    using EvviNo.Hub.Win32Agent.UserProcess.Business.Utilities;
    using FuncResult = EvviNo.Hub.Win32Agent.Common.FuncResult;

    public class CreateToastHandler : IIpcHandler, ICreateToastHandler
    {
        private const string XmlToast = "toast";
        private const string XmlVisualElement = "visual";
        private const string XmlBindingElement = "binding";
        private const string XmlTemplateElement = "template";
        private const string XmlTextElement = "text";
        private const string XmlContentElement = "content";
        private const string XmlActionElement = "action";
        private const string XmlBackgroundElement = "background";
        private const string ActivationType = "activationType";
        private const string Arguments = "arguments";
        private const string XmlImage = "image";
        private const string XmlProgressBar = "progress";

        /// <summary>
        /// Selection ids for the reboot snooze input. The reboot activation callback maps each id
        /// back to a RebootResponseType, so the values written into the XML and the cases in that
        /// switch must stay in step.
        /// </summary>
        private const string RebootTime1Hour = "20";
        private const string RebootTimeTomorrow = "30";
        private const string RebootTime15Minutes = "40";

        /// <summary>
        /// Id of the reboot selection input. Both reboot buttons name it in hint-inputId, so the
        /// chosen value arrives in UserInput whichever button is clicked. The callback tells
        /// Restart Now apart by its argument.
        /// </summary>
        private const string InputIdForReboot = "snoozeTime";
        private const string ArgumentForReboot = "rebootsnooze";
        private const string ArgumentForRebootNow = "rebootnow";

        /// <summary>
        /// Id of the deferral duration selection. HandleAppDeferralToastActivated reads the chosen
        /// value from UserInput under this key.
        /// </summary>
        private const string InputIdForAppExecDeferral = "appexecdeferral";

        /// <summary>
        /// Set on the root element only when the deferral toast offers duration choices, which
        /// keeps that toast on screen longer.
        /// </summary>
        private const string XmlDurationAttribute = "duration";
        private const string XmlDurationLong = "long";

        /// <summary>
        /// Key under which CreateAppDeferralNotification stores the deferral operation id in
        /// toast.Data. HandleAppDeferralToastActivated reads it back from the activation event
        /// data.
        /// </summary>
        private const string AppDeferralDataKeyOperationId = "OperationId";

        private readonly IIpcHelper ipcHelper;
        private readonly IProcessHelper processHelper;
        private readonly IHandleCommunication handleCommunication;
        private readonly INotifyEventManager notifyEventManager;
        private readonly IToastNotificationHandler toastNotificationHandler;
        private readonly ILogger<CreateToastHandler> logger;

        public CreateToastHandler(
            IHelper helper,
            IIpcHelper ipcHelper,
            IProcessHelper processHelper,
            IHandleCommunication handleCommunication,
            INotifyEventManager notifyEventManager,
            IToastNotificationHandler toastNotificationHandler,
            ILogger<CreateToastHandler> logger)
        {
            Enforce.NotNull(helper, nameof(helper));
            Enforce.NotNull(ipcHelper, nameof(ipcHelper));
            Enforce.NotNull(processHelper, nameof(processHelper));
            Enforce.NotNull(handleCommunication, nameof(handleCommunication));
            Enforce.NotNull(notifyEventManager, nameof(notifyEventManager));
            Enforce.NotNull(toastNotificationHandler, nameof(toastNotificationHandler));
            Enforce.NotNull(logger, nameof(logger));

            this.ipcHelper = ipcHelper;
            this.processHelper = processHelper;
            this.handleCommunication = handleCommunication;
            this.notifyEventManager = notifyEventManager;
            this.toastNotificationHandler = toastNotificationHandler;
            this.logger = logger;

            // The toast handler is initialized once here, before any request can reach
            // ShowToastNotification through this instance.
            this.toastNotificationHandler.Initialize();
        }

        public bool IsGeneralActivation
        {
            get;
            set;
        }

        /// <summary>
        /// Returns a response whose Response text holds an error message or a serialized display
        /// result, or is left unset. For example, Group "RestartNot" goes to the reboot builder,
        /// "DrNotif" returns the user switch display code as JSON, and an empty Group with
        /// IsPersistenceRequired set goes to the reassignment failure toast.
        /// </summary>
        public IpcResponse ProcessRequest(IpcEntity ipcEntity)
        {
            try
            {
                // A null RequestObject, or one whose text is empty or whitespace, gets an error
                // text response and is never deserialized.
                if (string.IsNullOrWhiteSpace(ipcEntity.RequestObject?.ToString()))
                {
                    var errorResponse = "Invalid Toast Request, RequestObject is empty";
                    this.logger.LogError("{Error}", errorResponse);
                    return new IpcResponse()
                    {
                        Response = errorResponse,
                    };
                }

                // RequestObject is read through ToString, so it must already hold JSON text.
                // CreateReassignmentFailureToast supplies it that way with SerializeObject.
                var toast = JsonConvert.DeserializeObject<Toast>(ipcEntity.RequestObject.ToString());

                // Unknown groups fall through to the same persistence check as an absent group, so
                // only three group names have dedicated builders.
                if (!string.IsNullOrWhiteSpace(toast.Group))
                {
                    switch (toast.Group)
                    {
                        case "RestartNot":
                            this.CreateRebootNotification(toast);
                            // Reboot requests get an empty reply. The user's choice is sent later
                            // from the toast callbacks.
                            return new IpcResponse();

                        case "AppExecDeferralNotificationGroup":
                            // The display result code is serialized into the response so the
                            // caller learns whether the toast was shown.
                            var appResult = this.CreateAppDeferralNotification(toast);
                            return new IpcResponse()
                            {
                                Response = JsonConvert.SerializeObject(appResult),
                            };

                        case "DrNotif":
                            var drResult = this.CreateUserSwitchToastNotification(toast);
                            return new IpcResponse()
                            {
                                Response = JsonConvert.SerializeObject(drResult),
                            };

                        default:
                            if (toast.IsPersistenceRequired)
                            {
                                this.CreateReassignmentFailureToast(toast);
                            }
                            else
                            {
                                this.CreateActionCenterNotification(toast);
                            }

                            break;
                    }
                }
                else if (toast.IsPersistenceRequired)
                {
                    this.CreateReassignmentFailureToast(toast);
                }
                else
                {
                    this.CreateActionCenterNotification(toast);
                }
            }
            catch (Exception ex)
            {
                // Any failure while deserializing or building is logged with the raw request, and
                // an empty response is returned. This includes a JSON text that deserializes to
                // null.
                this.logger.LogError(ex, "Failed to create toast. Request Message : {requestObject}", ipcEntity.RequestObject);
            }

            return new IpcResponse();
        }

        /// <summary>
        /// Creates an action center notification with custom actions based on instructions in provided toast.
        /// </summary>
        /// <param name="toast">Action center notification settings and actions.</param>
        /// <remarks>This is a solution specific to Hub and will not be considered for AW.Common utilities.</remarks>
        public FuncResult.ResultErrorCode CreateActionCenterNotification(Toast toast)
        {
            // Shows the base document with no activation, dismissal or failure callbacks and
            // returns the display result code.
            return this.toastNotificationHandler.ShowToastNotification(toast, this.CreateToastDocument(toast), null, null, null);
        }

        /// <inheritdoc/>
        public void CreateActionCenterNotification(
            Toast toast,
            Func<string, System.Threading.Tasks.Task> onButtonClicked,
            Func<ToastResult, System.Threading.Tasks.Task> onDismissed,
            Func<System.Threading.Tasks.Task> onFailed)
        {
            // Each callback wraps the caller's delegate with logging. Any of the three delegates
            // may be null, and a null one is skipped.
            var result = this.toastNotificationHandler.ShowToastNotification(
                toast,
                this.CreateToastDocument(toast),
                async eventArgs =>
                {
                    if (onButtonClicked != null)
                    {
                        // Use an empty string for argument so that body clicks (no argument) are handled as acknowledgements.
                        var argument = eventArgs.Argument ?? string.Empty;
                        this.logger.LogInformation("Toast activated - Argument: {Argument}", string.IsNullOrEmpty(argument) ? "(body clicked)" : argument);
                        await onButtonClicked(argument);
                    }
                    else
                    {
                        this.logger.LogInformation("Toast activated but no handler registered - Argument: {Argument}", eventArgs.Argument ?? "(body clicked)");
                    }
                },
                async eventArgs =>
                {
                    // Failed is reported when the event carries no ToastDismissalReason entry.
                    // Otherwise the text is parsed by name into ToastResult.
                    var dismissReason = ToastResult.Failed;
                    if (eventArgs?.Data?.TryGetValue("ToastDismissalReason", out var reasonStr) == true)
                    {
                        Enum.TryParse(reasonStr, out dismissReason);
                    }

                    this.logger.LogInformation("Toast dismissed: {Reason}", dismissReason);
                    if (onDismissed != null)
                    {
                        await onDismissed(dismissReason);
                    }
                },
                async eventArgs =>
                {
                    // The error code is used only for logging, and "Unknown" stands when the event
                    // data has no ErrorCode entry. onFailed receives no details.
                    var errorCode = "Unknown";
                    if (eventArgs?.Data?.TryGetValue("ErrorCode", out var code) == true)
                    {
                        errorCode = code;
                    }

                    this.logger.LogError("Toast notification failed to display. ErrorCode: {ErrorCode}", errorCode);
                    if (onFailed != null)
                    {
                        await onFailed();
                    }
                });

            // A synchronous failure from ShowToastNotification does not come through the
            // asynchronous failure callback above. So onFailed is started here on the thread pool,
            // without awaiting it.
            if (result != FuncResult.ResultErrorCode.Success)
            {
                this.logger.LogError("Toast notification failed (sync). Result: {Result}", result);
                if (onFailed != null)
                {
                    System.Threading.Tasks.Task.Run(onFailed);
                }
            }
        }

        public void CreateLogCollectionNotification(Toast toast, string logFileSelected = "")
        {
            // Only activation is handled. The selected log file path is captured by the closure
            // and used when the user clicks the toast.
            this.toastNotificationHandler.ShowToastNotification(
                toast,
                this.CreateToastDocument(toast),
                _ =>
                {
                    if (!string.IsNullOrEmpty(logFileSelected))
                    {
                        // Quotes are stripped from the path so that it stays inside a single
                        // quoted argument to Explorer's /select switch, which opens the folder
                        // with that file highlighted.
                        this.processHelper.Start("explorer.exe", "/select, \"" + logFileSelected.Replace("\"", string.Empty) + "\"");
                    }

                    return System.Threading.Tasks.Task.CompletedTask;
                },
                null,
                null);
        }

        /// <summary>
        /// Turns a deferral toast activation into a response with a UTC schedule. For example, if
        /// the user picks "240" and clicks the remind-later button, the result is Defer scheduled
        /// four hours from now. The result is null when neither a known argument nor a selection
        /// value is found.
        /// </summary>
        public AppDeferralNotificationResponse HandleAppDeferralToastActivated(ToastEventArgs eventArgs)
        {
            this.logger.LogInformation("HandleAppDeferralToastActivated: {data} - {arguments} - {userInput}", eventArgs.Data, eventArgs.Argument, eventArgs.UserInput);

            string selectedPostponeDuration;
            // The two direct-install arguments are compared case-sensitively. They are mapped onto
            // the response ids "0" and "30" so they go through the same switch as the selection
            // values.
            if ("installnow".Equals(eventArgs.Argument))
            {
                selectedPostponeDuration = AppDeferralToastResponses.InstallNow;
            }
            else if ("installIn30Min".Equals(eventArgs.Argument))
            {
                selectedPostponeDuration = AppDeferralToastResponses.InstallIn30Min;
            }
            else if (!eventArgs.UserInput.TryGetValue(InputIdForAppExecDeferral, out selectedPostponeDuration) || selectedPostponeDuration is null)
            {
                this.logger.LogWarning("ToastNotification Activated - App Deferral - Failed to get expected UserInput.");
                return null;
            }

            var responseEntity = new AppDeferralNotificationResponse();
            // The operation id is copied only when the event data has it. It was placed there by
            // CreateAppDeferralNotification.
            if (eventArgs.Data.TryGetValue(AppDeferralDataKeyOperationId, out var operationId))
            {
                responseEntity.OperationId = operationId;
            }

            // Install choices produce Install and remind choices produce Defer. A value outside
            // these ids leaves InstallScheduleUtc and Response at their defaults.
            switch (selectedPostponeDuration)
            {
                case AppDeferralToastResponses.InstallNow:
                    responseEntity.InstallScheduleUtc = DateTime.UtcNow;
                    responseEntity.Response = AppDeferralNotificationResponseType.Install;
                    break;
                case AppDeferralToastResponses.InstallIn30Min:
                    responseEntity.InstallScheduleUtc = DateTime.UtcNow.AddMinutes(30);
                    responseEntity.Response = AppDeferralNotificationResponseType.Install;
                    break;
                case AppDeferralToastResponses.Remind15Min:
                    responseEntity.InstallScheduleUtc = DateTime.UtcNow.AddMinutes(15);
                    responseEntity.Response = AppDeferralNotificationResponseType.Defer;
                    break;
                case AppDeferralToastResponses.Remind1Hr:
                    responseEntity.InstallScheduleUtc = DateTime.UtcNow.AddHours(1);
                    responseEntity.Response = AppDeferralNotificationResponseType.Defer;
                    break;
                case AppDeferralToastResponses.Remind4Hr:
                    responseEntity.InstallScheduleUtc = DateTime.UtcNow.AddHours(4);
                    responseEntity.Response = AppDeferralNotificationResponseType.Defer;
                    break;
                case AppDeferralToastResponses.Remind12Hr:
                    responseEntity.InstallScheduleUtc = DateTime.UtcNow.AddHours(12);
                    responseEntity.Response = AppDeferralNotificationResponseType.Defer;
                    break;
                case AppDeferralToastResponses.Remind24Hr:
                    responseEntity.InstallScheduleUtc = DateTime.UtcNow.AddHours(24);
                    responseEntity.Response = AppDeferralNotificationResponseType.Defer;
                    break;
            }

            this.logger.LogInformation("ToastNotification Activated - App Deferral - Sending AppDeferralNotificationResponse IPC - {responseEntity}", responseEntity);
            return responseEntity;
        }

        /// <summary>
        /// Extends the base document with reboot actions chosen by RebootNotificationType. Snooze,
        /// and any value not listed, offers one hour (preselected) or tomorrow. Enforce offers only
        /// fifteen minutes. Critical adds no input and no buttons. If building fails, the error is
        /// logged and the document is returned as built so far.
        /// </summary>
        private System.Xml.XmlDocument CreateRebootNotificationDocument(Toast toast)
        {
            var doc = this.CreateToastDocument(toast);
            try
            {
                var actionsElement = doc.CreateElement("actions");

                // Option and button labels are looked up by key in the localized resources.
                var strRes = new GlobalizationResource();

                switch (toast.RebootNotificationType)
                {
                    case RebootNotificationTypeEnum.Snooze:
                    default:
                        var snoozeSelection = doc.CreateElement("input");
                        snoozeSelection.SetAttribute("id", InputIdForReboot);
                        snoozeSelection.SetAttribute("type", "selection");
                        snoozeSelection.SetAttribute("defaultInput", RebootTime1Hour);
                        var time1Hour = doc.CreateElement("selection");
                        time1Hour.SetAttribute("id", RebootTime1Hour);
                        time1Hour.SetAttribute(XmlContentElement, strRes.GetString("Remind1Hour"));
                        snoozeSelection.AppendChild(time1Hour);
                        var timeTomorrow = doc.CreateElement("selection");
                        timeTomorrow.SetAttribute("id", RebootTimeTomorrow);
                        timeTomorrow.SetAttribute(XmlContentElement, strRes.GetString("RemindTomorrow"));
                        snoozeSelection.AppendChild(timeTomorrow);
                        actionsElement.AppendChild(snoozeSelection);
                        break;

                    case RebootNotificationTypeEnum.Enforce:
                        var enforceSelection = doc.CreateElement("input");
                        enforceSelection.SetAttribute("id", InputIdForReboot);
                        enforceSelection.SetAttribute("type", "selection");
                        enforceSelection.SetAttribute("defaultInput", RebootTime15Minutes);
                        var time15Minutes = doc.CreateElement("selection");
                        time15Minutes.SetAttribute("id", RebootTime15Minutes);
                        time15Minutes.SetAttribute(XmlContentElement, strRes.GetString("Restart15Minutes"));
                        enforceSelection.AppendChild(time15Minutes);
                        actionsElement.AppendChild(enforceSelection);
                        break;

                    case RebootNotificationTypeEnum.Critical:
                        break;
                }

                // Both buttons point at the same input through hint-inputId, so the selected value
                // is delivered with either click.
                if (toast.RebootNotificationType != RebootNotificationTypeEnum.Critical)
                {
                    var buttonRestartNow = doc.CreateElement(XmlActionElement);
                    buttonRestartNow.SetAttribute(ActivationType, XmlBackgroundElement);
                    buttonRestartNow.SetAttribute(Arguments, ArgumentForRebootNow);
                    buttonRestartNow.SetAttribute("hint-inputId", InputIdForReboot);
                    buttonRestartNow.SetAttribute(XmlContentElement, strRes.GetString("RestartNow"));
                    actionsElement.AppendChild(buttonRestartNow);

                    var buttonSnooze = doc.CreateElement(XmlActionElement);
                    buttonSnooze.SetAttribute(ActivationType, XmlBackgroundElement);
                    buttonSnooze.SetAttribute(Arguments, ArgumentForReboot);
                    buttonSnooze.SetAttribute("hint-inputId", InputIdForReboot);
                    buttonSnooze.SetAttribute(XmlContentElement, strRes.GetString("Snooze"));
                    actionsElement.AppendChild(buttonSnooze);
                }

                // The actions element is appended even for Critical, where it stays empty.
                doc.DocumentElement.AppendChild(actionsElement);
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Unable to create toast document");
            }

            return doc;
        }

        /// <summary>
        /// Shows the reboot toast and reports the user's choice to the system process with a
        /// HandleRebootNotificationResponse IPC call. A click on Restart Now sends Forced. A snooze
        /// click sends the selected time. Dismissing the toast by the user sends a one-hour snooze.
        /// </summary>
        private void CreateRebootNotification(Toast toast)
        {
            var doc = this.CreateRebootNotificationDocument(toast);

            this.logger.LogDebug("Document : {xml}", doc.OuterXml);

            this.toastNotificationHandler.ShowToastNotification(
                toast,
                doc,
                async eventArgs =>
                {
                    // Restart Now is checked first, by its argument. Its click also carries the
                    // selection value, which must not be taken as a snooze.
                    if (!string.IsNullOrEmpty(eventArgs.Argument) && eventArgs.Argument.Equals(ArgumentForRebootNow, StringComparison.OrdinalIgnoreCase))
                    {
                        var selectedSnoozeTime = new RebootNotificationResponse()
                        {
                            SnoozeTime = RebootResponseType.Forced,
                        };
                        await this.ipcHelper.DelegateToSystemProcessIpcAsync(new IpcEntity()
                        {
                            IpcTypes = IpcTypes.HandleRebootNotificationResponse,
                            RequestObject = selectedSnoozeTime,
                        });
                    }
                    else if (eventArgs.UserInput != null && eventArgs.UserInput.Any())
                    {
                        // The snooze selection maps "20" to one hour, "30" to tomorrow and "40" to
                        // fifteen minutes. If the input entry is missing, nothing is sent.
                        eventArgs.UserInput.TryGetValue(InputIdForReboot, out var snoozeTime);

                        if (snoozeTime != null)
                        {
                            var selectedSnoozeTime = new RebootNotificationResponse();
                            switch (snoozeTime)
                            {
                                case RebootTime1Hour:
                                    selectedSnoozeTime.SnoozeTime = RebootResponseType.Snooze1Hour;
                                    break;
                                case RebootTimeTomorrow:
                                    selectedSnoozeTime.SnoozeTime = RebootResponseType.SnoozeTomorrow;
                                    break;
                                case RebootTime15Minutes:
                                    selectedSnoozeTime.SnoozeTime = RebootResponseType.Snooze15Minutes;
                                    break;
                            }

                            await this.ipcHelper.DelegateToSystemProcessIpcAsync(new IpcEntity()
                            {
                                IpcTypes = IpcTypes.HandleRebootNotificationResponse,
                                RequestObject = selectedSnoozeTime,
                            });
                        }
                    }
                },
                async eventArgs =>
                {
                    // The reason stays empty when the event or its data is null. In that case, and
                    // for any reason other than a user cancel, no response is sent.
                    string result = string.Empty;
                    eventArgs?.Data?.TryGetValue("ToastDismissalReason", out result);

                    this.logger.LogDebug("Toast Dismissed : {reason}", result);
                    // The platform enum name is compared ignoring case, so only a dismissal by the
                    // user counts as a one-hour snooze.
                    if (Windows.UI.Notifications.ToastDismissalReason.UserCanceled.ToString().Equals(result, StringComparison.InvariantCultureIgnoreCase))
                    {
                        var selectedSnoozeTime = new RebootNotificationResponse()
                        {
                            SnoozeTime = RebootResponseType.Snooze1Hour,
                        };

                        await this.ipcHelper.DelegateToSystemProcessIpcAsync(new IpcEntity()
                        {
                            IpcTypes = IpcTypes.HandleRebootNotificationResponse,
                            RequestObject = selectedSnoozeTime,
                        }).ConfigureAwait(false);
                    }
                },
                null);
        }

        /// <summary>
        /// Runs from the deferral toast's activation callback. The response is published as an
        /// AppExecDeferralNotificationResponse event without awaiting, so publish errors are not
        /// observed here.
        /// </summary>
        private void ToastNotification_AppDeferral_Activated(ToastEventArgs eventArgs)
        {
            if (eventArgs is null)
            {
                this.logger.LogWarning("ToastNotification Activated - App Deferral - Unexpected toast arguments type.");
                return;
            }

            var responseEntity = this.HandleAppDeferralToastActivated(eventArgs);
            if (responseEntity is not null)
            {
                _ = this.handleCommunication.PublishEventAsync("AppExecDeferralNotificationResponse", responseEntity);
            }
        }

        /// <summary>
        /// Builds the deferral document and reports through expireInMinutes how long the toast
        /// should live. Zero means no expiration is set. Durations are offered only while the
        /// deadline is still ahead and deferrals remain.
        /// </summary>
        private System.Xml.XmlDocument CreateAppExecDeferralNotificationDocument(Toast toast, out int expireInMinutes)
        {
            var doc = this.CreateToastDocument(toast);
            expireInMinutes = 0;

            try
            {
                var actionsElement = doc.CreateElement("actions");
                var strRes = new GlobalizationResource();

                var now = DateTimeOffset.UtcNow;

                // The deadline buffer applies once the deadline has been reached or no deferrals
                // are left. Inside it, no duration choice is shown, the toast becomes a reminder
                // with a 30 minute life, and the second button installs in 30 minutes.
                var inDeadlineTimeBuffer = now >= toast.AppDeferralData.Deadline || toast.AppDeferralData.RemainingDeferrals == 0;

                if (!inDeadlineTimeBuffer)
                {
                    var selectSection = doc.CreateElement("input");
                    selectSection.SetAttribute("id", InputIdForAppExecDeferral);
                    selectSection.SetAttribute("type", "selection");

                    var option15Minutes = doc.CreateElement("selection");
                    option15Minutes.SetAttribute("id", AppDeferralToastResponses.Remind15Min);
                    option15Minutes.SetAttribute(XmlContentElement, strRes.GetString("Remind15min"));

                    // Fifteen minutes is the default only when the deadline is at most one hour
                    // away. Otherwise the one-hour option below replaces the default.
                    if (toast.AppDeferralData.Deadline <= now.AddHours(1))
                    {
                        selectSection.SetAttribute("defaultInput", AppDeferralToastResponses.Remind15Min);
                    }

                    selectSection.AppendChild(option15Minutes);

                    // Each longer option is added only when the deadline lies beyond it. A
                    // deadline five hours away offers 15 minutes, 1 hour and 4 hours, with 1 hour
                    // preselected. A deadline exactly one hour away offers only 15 minutes,
                    // preselected.
                    if (toast.AppDeferralData.Deadline > now.AddHours(1))
                    {
                        option15Minutes = doc.CreateElement("selection");
                        option15Minutes.SetAttribute("id", AppDeferralToastResponses.Remind1Hr);
                        option15Minutes.SetAttribute(XmlContentElement, strRes.GetString("Remind1Hour"));
                        selectSection.SetAttribute("defaultInput", AppDeferralToastResponses.Remind1Hr);
                        selectSection.AppendChild(option15Minutes);
                    }

                    if (toast.AppDeferralData.Deadline > now.AddHours(4))
                    {
                        option15Minutes = doc.CreateElement("selection");
                        option15Minutes.SetAttribute("id", AppDeferralToastResponses.Remind4Hr);
                        option15Minutes.SetAttribute(XmlContentElement, strRes.GetString("Remind4Hours"));
                        selectSection.AppendChild(option15Minutes);
                    }

                    if (toast.AppDeferralData.Deadline > now.AddHours(12))
                    {
                        option15Minutes = doc.CreateElement("selection");
                        option15Minutes.SetAttribute("id", AppDeferralToastResponses.Remind12Hr);
                        option15Minutes.SetAttribute(XmlContentElement, strRes.GetString("Remind12Hours"));
                        selectSection.AppendChild(option15Minutes);
                    }

                    if (toast.AppDeferralData.Deadline > now.AddHours(24))
                    {
                        option15Minutes = doc.CreateElement("selection");
                        option15Minutes.SetAttribute("id", AppDeferralToastResponses.Remind24Hr);
                        option15Minutes.SetAttribute(XmlContentElement, strRes.GetString("Remind24Hours"));
                        selectSection.AppendChild(option15Minutes);
                    }

                    actionsElement.AppendChild(selectSection);

                    // The root toast element gets the long duration attribute.
                    var messageElementForDuration = (System.Xml.XmlElement)doc.GetElementsByTagName(XmlToast)[0];
                    if (messageElementForDuration != null)
                    {
                        messageElementForDuration.SetAttribute(XmlDurationAttribute, XmlDurationLong);
                    }
                }
                else
                {
                    ((System.Xml.XmlElement)doc.GetElementsByTagName(XmlToast)[0]).SetAttribute("scenario", "reminder");
                    // The root element is marked with the reminder scenario.
                    // CreateAppDeferralNotification turns these 30 minutes into an expiration
                    // time.
                    expireInMinutes = 30;
                }

                // Install Now is always present and styled as a success button. Its argument alone
                // decides the outcome in HandleAppDeferralToastActivated.
                var buttonInstDeferral = doc.CreateElement(XmlActionElement);
                buttonInstDeferral.SetAttribute(ActivationType, XmlBackgroundElement);
                buttonInstDeferral.SetAttribute(Arguments, AppDeferralButtons.InstallNow);
                buttonInstDeferral.SetAttribute("hint-buttonStyle", "Success");
                buttonInstDeferral.SetAttribute("hint-inputId", InputIdForAppExecDeferral);
                buttonInstDeferral.SetAttribute(XmlContentElement, strRes.GetString("InstallNow"));
                actionsElement.AppendChild(buttonInstDeferral);

                var buttonLaterDeferral = doc.CreateElement(XmlActionElement);
                buttonLaterDeferral.SetAttribute(ActivationType, XmlBackgroundElement);
                // Outside the buffer, the installlater argument matches no direct case in the
                // activation handler, so the handler reads the selected duration instead.
                buttonLaterDeferral.SetAttribute(Arguments, inDeadlineTimeBuffer ? AppDeferralButtons.InstallIn30Min : AppDeferralButtons.InstallLater);
                buttonLaterDeferral.SetAttribute("hint-inputId", InputIdForAppExecDeferral);
                buttonLaterDeferral.SetAttribute(XmlContentElement, strRes.GetString(inDeadlineTimeBuffer ? "InstallIn30Min" : "RemindMeLater"));
                actionsElement.AppendChild(buttonLaterDeferral);

                doc.DocumentElement.AppendChild(actionsElement);
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Unable to create toast document");
            }

            return doc;
        }

        /// <summary>
        /// Shows the deferral toast and returns the display result code, which ProcessRequest
        /// serializes into its response.
        /// </summary>
        private FuncResult.ResultErrorCode CreateAppDeferralNotification(Toast toast)
        {
            FuncResult.ResultErrorCode result;

            var xmlDocument = this.CreateAppExecDeferralNotificationDocument(toast, out var expireInMinutes);
            this.logger.LogDebug("Document : {xml}", xmlDocument.OuterXml);

            // The expiration is set only in the deadline buffer, where the document builder
            // reported 30 minutes.
            if (expireInMinutes > 0)
            {
                toast.ExpirationTime = DateTimeOffset.UtcNow.AddMinutes(expireInMinutes);
            }

            // The operation id is stored in the toast data so that the activation event carries it
            // back to HandleAppDeferralToastActivated.
            toast.Data.Add(AppDeferralDataKeyOperationId, toast.AppDeferralData.OperationId);

            result = this.toastNotificationHandler.ShowToastNotification(toast, xmlDocument, eventArgs =>
            {
                this.ToastNotification_AppDeferral_Activated(eventArgs);

                return System.Threading.Tasks.Task.CompletedTask;
            }, null, null);

            return result;
        }

        /// <summary>
        /// On activation, a toast with IsPersistenceRequired asks the system process to start a
        /// user switch. Any other toast opens the UI through ShowHubUiAsync. The toast is captured
        /// by the closure, and dismissal and failure are not handled.
        /// </summary>
        private FuncResult.ResultErrorCode CreateUserSwitchToastNotification(Toast toast)
        {
            return this.toastNotificationHandler.ShowToastNotification(toast, this.CreateToastDocument(toast), async _ =>
            {
                if (toast.IsPersistenceRequired)
                {
                    this.logger.LogInformation("UserSwitch Toast activated, attempting userswitch.");

                    await this.ipcHelper.DelegateToSystemProcessIpcAsync(new IpcEntity()
                    {
                        IpcTypes = IpcTypes.StartUserSwitch,
                    }).ConfigureAwait(false);
                }
                else
                {
                    this.logger.LogInformation("UserSwitch Toast activated, attempting to launch UI.");
                    await this.notifyEventManager.ShowHubUiAsync().ConfigureAwait(false);
                }
            }, null, null);
        }

        /// <summary>
        /// Shows the persistent toast only when GetToastCount reports no toasts, so repeated
        /// requests do not stack. Activation asks the system process to start a user switch.
        /// Dismissal by cancel or timeout queues a replacement login error toast.
        /// </summary>
        private void CreateReassignmentFailureToast(Toast toasts)
        {
            this.logger.LogDebug("Creating Reassignment Failure Toast.");

            var count = this.toastNotificationHandler.GetToastCount();
            if (count > 0)
            {
                this.logger.LogDebug("Skipping Toast Creation, Toast count on action center :{count} ", count);
                return;
            }

            this.toastNotificationHandler.ShowToastNotification(toasts, this.CreateToastDocument(toasts), async _ =>
            {
                await this.ipcHelper.DelegateToSystemProcessIpcAsync(new IpcEntity()
                {
                    IpcTypes = IpcTypes.StartUserSwitch,
                }).ConfigureAwait(false);
            }, eventArgs =>
            {
                string result = string.Empty;
                eventArgs?.Data?.TryGetValue("ToastDismissalReason", out result);

                this.logger.LogDebug("Toast Dismissed : {reason}", result);
                // The reason is matched by substring, so any text containing UserCanceled or
                // TimedOut qualifies.
                if (!string.IsNullOrEmpty(result) && (result.Contains("UserCanceled") || result.Contains("TimedOut")))
                {
                    var strRes = new GlobalizationResource();
                    var errorToast = new Toast()
                    {
                        Header = strRes.GetString("LanvarenLoginFailed"),
                        Text = strRes.GetString("ClickHereToLogin"),
                        IsPersistenceRequired = true,
                        ApplicationId = "com.lanvaren.windowsprotectionagent",
                    };

                    // The replacement has no group and IsPersistenceRequired set, so
                    // ProcessRequest routes it back into this method. There the action center
                    // count is checked again before it is shown.
                    this.ProcessRequest(new IpcEntity()
                    {
                        IpcTypes = IpcTypes.CreateIntegrationUserLoginToast,
                        RequestObject = JsonConvert.SerializeObject(errorToast),
                    });
                }

                return System.Threading.Tasks.Task.CompletedTask;
            }, null);
        }

        /// <summary>
        /// Creates a toast document based on provided toast settings.
        /// </summary>
        /// <param name="toast">Toast instructions.</param>
        /// <returns>Returns created document.</returns>
        private System.Xml.XmlDocument CreateToastDocument(Toast toast)
        {
            // The layout is toast, then visual, then a ToastGeneric binding holding three text
            // lines: the header, a description of up to four lines, and the source. A logo image,
            // an optional progress bar and optional action buttons follow.
            var doc = new System.Xml.XmlDocument();
            doc.AppendChild(doc.CreateElement(XmlToast));

            var visualElement = doc.CreateElement(XmlVisualElement);
            doc.DocumentElement.AppendChild(visualElement);

            var bindingElement = doc.CreateElement(XmlBindingElement);
            bindingElement.SetAttribute(XmlTemplateElement, "ToastGeneric");
            visualElement.AppendChild(bindingElement);

            var headerTextNode = doc.CreateElement(XmlTextElement);
            headerTextNode.AppendChild(doc.CreateTextNode(toast.Header));
            bindingElement.AppendChild(headerTextNode);

            var descriptionTextNode = doc.CreateElement(XmlTextElement);
            descriptionTextNode.SetAttribute("hint-maxLines", "4");
            descriptionTextNode.AppendChild(doc.CreateTextNode(toast.Text ?? string.Empty));
            bindingElement.AppendChild(descriptionTextNode);

            var sourceTextNode = doc.CreateElement(XmlTextElement);
            sourceTextNode.AppendChild(doc.CreateTextNode(toast.Source ?? string.Empty));
            bindingElement.AppendChild(sourceTextNode);

            // The app deployment and deferral groups get the app deployment logo. Every other
            // group, and no group at all, gets the hub logo. Both images are resolved from the
            // Resources folder next to the executing assembly.
            if (!string.IsNullOrWhiteSpace(toast.Group))
            {
                if (toast.Group.Equals("AppDeploymentNotif") || toast.Group.Equals("AppExecDeferralNotificationGroup"))
                {
                    var appDeploymentImageElement = doc.CreateElement(XmlImage);
                    appDeploymentImageElement.SetAttribute("placement", "AppLogoOverride");
                    appDeploymentImageElement.SetAttribute("src", System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + "\\Resources\\appdeployment_logo.png");
                    bindingElement.AppendChild(appDeploymentImageElement);
                }
                else
                {
                    var imageElement = doc.CreateElement(XmlImage);
                    imageElement.SetAttribute("placement", "AppLogoOverride");
                    imageElement.SetAttribute("src", System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + "\\Resources\\hub_logo.png");
                    bindingElement.AppendChild(imageElement);
                }
            }
            else
            {
                var imageElement = doc.CreateElement(XmlImage);
                imageElement.SetAttribute("placement", "AppLogoOverride");
                imageElement.SetAttribute("src", System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + "\\Resources\\hub_logo.png");
                bindingElement.AppendChild(imageElement);
            }

            // An indeterminate progress bar is added only when status text is given, and it shows
            // that text.
            if (!string.IsNullOrEmpty(toast.ProgressBarText))
            {
                var progressBarElement = doc.CreateElement(XmlProgressBar);
                progressBarElement.SetAttribute("value", "Indeterminate");
                progressBarElement.SetAttribute("status", toast.ProgressBarText);
                bindingElement.AppendChild(progressBarElement);
            }

            if (toast.Buttons != null && toast.Buttons.Any())
            {
                var actionsElement = doc.CreateElement("actions");
                // At most three buttons are taken before validation. An invalid one among them is
                // not replaced by a fourth. For example, with four buttons and the second missing
                // Content, only the first and third are shown.
                foreach (var button in toast.Buttons.Take(3))
                {
                    if (string.IsNullOrWhiteSpace(button.Content) || string.IsNullOrWhiteSpace(button.Argument))
                    {
                        this.logger.LogWarning("Skipping button with missing Content or Argument");
                        continue;
                    }

                    var actionElement = doc.CreateElement(XmlActionElement);
                    // A button without an activation type falls back to background activation.
                    var effectiveActivationType = string.IsNullOrWhiteSpace(button.ActivationType) ? XmlBackgroundElement : button.ActivationType;
                    actionElement.SetAttribute(ActivationType, effectiveActivationType);
                    actionElement.SetAttribute(Arguments, button.Argument);
                    actionElement.SetAttribute(XmlContentElement, button.Content);
                    if (!string.IsNullOrWhiteSpace(button.HintButtonStyle))
                    {
                        actionElement.SetAttribute("hint-buttonStyle", button.HintButtonStyle);
                    }

                    actionsElement.AppendChild(actionElement);
                }

                doc.DocumentElement.AppendChild(actionsElement);
            }

            return doc;
        }

        #region Private constants and members

        /// <summary>
        /// Arguments placed on the deferral buttons. InstallNow and InstallIn30Min equal the
        /// literals compared in HandleAppDeferralToastActivated. InstallLater matches neither, so
        /// that handler reads the selection for it.
        /// </summary>
        private static class AppDeferralButtons
        {
            public const string InstallNow = "installnow";
            public const string InstallLater = "installlater";
            public const string InstallIn30Min = "installIn30Min";
        }

        // When these change, make sure to also update the HandleAppDeferralToastActivated function
        private static class AppDeferralToastResponses
        {
            public const string InstallNow = "0"; // No selection
            public const string InstallIn30Min = "30"; // No selection
            /// <summary>
            /// Selection ids that HandleAppDeferralToastActivated turns into schedules of 15
            /// minutes and 1, 4, 12 and 24 hours, in that order.
            /// </summary>
            public const string Remind15Min = "15";
            public const string Remind1Hr = "60";
            public const string Remind4Hr = "240";
            public const string Remind12Hr = "720";
            public const string Remind24Hr = "1440";
        }

        #endregion
    }
}
