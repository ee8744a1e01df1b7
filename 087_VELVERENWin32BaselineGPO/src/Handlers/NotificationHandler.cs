/*
 * Shows the baseline notification toast and then hands the same request to the next handler, if
 * one is linked, making this a pass-through step in the handler chain.
 */
using VELVEREN.Win32.BaselineGPO.Interface;
using VELVEREN.Win32.BaselineGPO.Model;
using VELVEREN.Win32.Utilities.GenericHelper;
using VELVEREN.Win32.Utilities.RegistryManager;
using VELVEREN.Win32.Utilities.Wrapper.Abstract;
using Core.Provider;
using Microsoft.Extensions.Logging;
using System.Threading.Tasks;


namespace VELVEREN.Win32.BaselineGPO.Handlers
{
    public class NotificationHandler : BaselineHandler
    {
        private readonly IBaselineNotificationService baselineNotificationService;
        private readonly ILogger<NotificationHandler> logger;

        public NotificationHandler(
            IBaselineNotificationService baselineNotificationService,
            IFileSystemWrapper fileSystemWrapper,
            IHelper helper,
            ILogger<NotificationHandler> logger,
            IRegistryManager registryManager,
            IBaselineSampleV2Reporter baselineSampleV2Reporter,
            IBaselineHelper baselineHelper,
            IBaselineStatusService baselineStatusService,
            ISampleSchedulerProvider sampleSchedulerProvider)
            : base(logger, fileSystemWrapper, helper, registryManager, baselineSampleV2Reporter, baselineHelper, baselineStatusService, sampleSchedulerProvider)
        {
            this.baselineNotificationService = baselineNotificationService;
            this.logger = logger;
        }

        public override async Task HandleRequestAsync(BaselineRequest request)
        {
            // The toast is shown for every request that reaches this handler, before forwarding;
            // because the call is awaited, an exception from it stops the chain here.
            await baselineNotificationService.ShowBaselineToastAsync("BaselineNotification").ConfigureAwait(false);

            // With no successor linked the chain ends here; otherwise the request is passed on
            // unchanged.
            if (Successor != null)
            {
                logger.LogDebug("Calling the Successor the handle the further request from Notification Handler");
                await Successor.HandleRequestAsync(request).ConfigureAwait(false);
            }
        }
    }
}
