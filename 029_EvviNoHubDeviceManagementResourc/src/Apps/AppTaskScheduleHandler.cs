/*
 * Answers a scheduled status check for one app. It looks up the app's metadata by the resource id
 * in the message, asks the agent for the app's current status by product code, and turns that
 * status into a scheduler result. The status is passed on as the integer value of
 * ApplicationStatusReason, with NotInstalled used when the agent reports nothing.
 */
using LanvaRen.UEM.DesiredStateManagement.Entity.ConflictResolution;
using LanvaRen.UEM.DesiredStateManagement.Entity.Scheduler;
using LanvaRen.UEM.DesiredStateManagement.Scheduler;
using Core.Business;
using Microsoft.Extensions.Logging;
using System.Threading.Tasks;

namespace EvviNo.Hub.DeviceManagementResources.Apps
{
    /// <summary>
    ///  Apps task scheduler handler
    /// </summary>
    public class AppTaskScheduleHandler : ITaskScheduleHandler<AppTaskSchedulerMessage>
    {
        private readonly IAppMetadataBusiness appMetadataBusiness;
        private readonly IManagedApplicationProvider managedApplicationProvider;
        private readonly ILogger<AppTaskScheduleHandler> logger;

        /// <summary>
        /// Initializes a new instance of the Apps Task schedule handler
        /// </summary>
        /// <param name="appMetadataBusiness">App metadata business instance</param>
        /// <param name="managedApplicationProvider">Managed app provider instance</param>
        /// <param name="logger">Logger instance</param>
        public AppTaskScheduleHandler(IAppMetadataBusiness appMetadataBusiness, IManagedApplicationProvider managedApplicationProvider, ILogger<AppTaskScheduleHandler> logger)
        {
            this.appMetadataBusiness = appMetadataBusiness;
            this.managedApplicationProvider = managedApplicationProvider;
            this.logger = logger;
        }

        /// <summary>
        /// Handles the scheduled tasks for apps
        /// </summary>
        /// <param name="message">Applicaition task scheduler message</param>
        /// <returns>Handler task result</returns>
        public async Task<TaskSchedulerExecutionResult> HandleAsync(AppTaskSchedulerMessage message)
        {
            // This default applies when the agent returns no status, so a null status reports as
            // not installed rather than failing.
            var managedStatus = (int)ApplicationStatusReason.NotInstalled;

            // The product code from this metadata is the only key used to find the app's status on
            // the device.
            var appMetaData = await appMetadataBusiness.GetAppMetaDataByApplicationUuidAsync(message.ResourceUuid).ConfigureAwait(false);

            // get app status from the agent
            var appStatus = await managedApplicationProvider
                .GetAppStatusByProductCodeAsync(appMetaData.ProductCode)
                .ConfigureAwait(false);

            // Logging happens before the null check, so a null status is logged too.
            logger.LogInformation("The application details {@ApplicationDetails} for application with product code {ProductCode}", appStatus, appMetaData.ProductCode);

            if (appStatus != null)
            {
                // The enum is cast to its integer value, and CreateFrom receives that integer in
                // place of the enum.
                managedStatus = (int)appStatus.StatusReason;
            }

            return AppScheduleExecutionResult.CreateFrom(message, managedStatus);
        }
    }
}
