namespace VELVEREN.Win32.Utilities.RebootManagement
{
    using VELVEREN.Win32.Agent.Entity.Ipc;
    using VELVEREN.Win32.Agent.Entity.Notification;
    using VELVEREN.Win32.ProjectResources;
    using VELVEREN.Win32.Utilities.RebootManagement.Interfaces;
    using Core.Business;
    using Microsoft.Extensions.Logging;
    using System;
    using System.Threading.Tasks;

    /// <summary>
    /// This class manages how to notify the user for reboot notification.
    /// </summary>
    public class RebootNotificationManager : IManageRebootNotifications
    {
        /// <summary>
        /// Instance of clientpipe client api
        /// </summary>
        private readonly IIpcHelper ipcHelper;

        /// <summary>
        /// instance for globalization resource
        /// </summary>
        private readonly GlobalizationResource resource;

        /// <summary>
        /// instance for agentsetting business
        /// </summary>
        private readonly IAgentSettingBusiness agentSettingBusiness;

        /// <summary>
        /// Instance for perform reboot operations.
        /// </summary>
        private readonly IPerformRebootRegistryOperations rebootRegistryOperations;

        /// <summary>
        /// Logger
        /// </summary>
        private readonly ILogger<RebootNotificationManager> logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="RebootNotificationManager" /> class.
        /// </summary>
        /// <param name="ipcHelper">instance for clientpipe client api</param>
        /// <param name="agentSettingBusiness">agentsetting business instance</param>
        /// <param name="rebootRegistryOperations">Object for perform reboot operations</param>
        /// <param name="logger">Logger instance</param>
        public RebootNotificationManager(IIpcHelper ipcHelper, IAgentSettingBusiness agentSettingBusiness, IPerformRebootRegistryOperations rebootRegistryOperations, ILogger<RebootNotificationManager> logger)
        {
            this.ipcHelper = ipcHelper;
            resource = new GlobalizationResource();
            this.agentSettingBusiness = agentSettingBusiness;
            this.rebootRegistryOperations = rebootRegistryOperations;
            this.logger = logger;
        }

        /// <summary>
        /// This method would alert notification for the given type.
        /// </summary>
        /// <param name="type">The notification type.</param>
        /// <param name="deadline">The deadline to show in the notification</param>
        /// <returns>task to indicate async</returns>
        public async Task AlertRebootNotificationAsync(RebootNotificationTypeEnum type, DateTime deadline)
        {
            try
            {
                var isRebootfired = (await agentSettingBusiness.GetSettingsAsync("RebootManagement.IsRebootFired").ConfigureAwait(false))?.Value;
                if (isRebootfired != null && isRebootfired.Equals("true", StringComparison.InvariantCultureIgnoreCase))
                {
                    logger.LogDebug("Reboot already fired. Waiting for reset.");
                    return;
                }

                IpcEntity ipcEntity = new IpcEntity()
                {
                    IpcTypes = IpcTypes.Notification,
                    RequestObject = new Toast
                    {
                        ApplicationId = "com.lanvaren.windowsprotectionagent",
                        ClearPreviousNotification = true,
                        Group = "RestartNot",
                        Header = GetHeader(type),
                        IsPersistenceRequired = true,
                        SuppressPopup = false,
                        Text = GetBody(type, deadline),
                        RebootNotificationType = type,
                    },
                };

                // Use clientpipe API to trigger the notification.
                await ipcHelper.DelegateToIpcAsync(ipcEntity).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                logger.LogError(e, "Error while sending alert notification");
            }
        }

        /// <summary>
        /// This method would alert notification that the reboot is complete.
        /// </summary>
        /// <returns>task to indicate async</returns>
        public async Task AlertRebootCompleteNotificationAsync()
        {
            // AlertRebootNotificationAsync will get the restart complete text to show in the notification.
            await this.AlertRebootNotificationAsync(RebootNotificationTypeEnum.Complete, DateTime.Now).ConfigureAwait(false);
        }

        /// <summary>
        /// Method that gets the notification header
        /// </summary>
        /// <param name="type">notification type</param>
        /// <returns>header string</returns>
        private string GetHeader(RebootNotificationTypeEnum type)
        {
            switch (type)
            {
                case RebootNotificationTypeEnum.Initial:
                case RebootNotificationTypeEnum.TwoDays:
                    return resource.GetString("SystemRestartHeader");
                case RebootNotificationTypeEnum.FifteenMinutes:
                    return resource.GetString("SystemRestartFifteenMinutes");
                case RebootNotificationTypeEnum.Complete:
                    return resource.GetString("Congratulations");
                default:
                    return resource.GetString("SystemRestart");
            }
        }

        /// <summary>
        /// Method that gets the notification body
        /// </summary>
        /// <param name="type">notification type</param>
        /// <param name="deadline">the deadline to show in the body of the notification</param>
        /// <returns>string of the body</returns>
        private string GetBody(RebootNotificationTypeEnum type, DateTime deadline)
        {
            switch (type)
            {
                case RebootNotificationTypeEnum.Initial:
                    return resource.GetString("AppRestart") + "\n" + rebootRegistryOperations.GetResourcesNamesForReboot();
                case RebootNotificationTypeEnum.TwoDays:
                    return resource.GetString("AppRestartDeadline") + " " + $"{deadline:F}" + resource.GetString("AppRestartDeadlinePart") + "\n" + rebootRegistryOperations.GetResourcesNamesForReboot();
                case RebootNotificationTypeEnum.FifteenMinutes:
                    return resource.GetString("SaveYourWork");
                case RebootNotificationTypeEnum.Complete:
                    return resource.GetString("RestartComplete");
                default:
                    return resource.GetString("SystemRestartNotification");
            }
        }
    }
}
