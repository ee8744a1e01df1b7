/*
 * Reloads a baseline request from its configuration and routes it. If nothing loads, it logs a
 * warning and stops. When the profile coexistence feature is on, the conflict resolver installs
 * the baselines. Otherwise the request goes to the successor handler, with false as the second
 * argument when the request or the stored statuses involve an LGPO template, and true when neither
 * does. The helper and status service fields, the template and status sets and the successor call
 * all come from the base class.
 */
using VELVEREN.Win32.BaselineGPO.ConflictResolution;
using VELVEREN.Win32.BaselineGPO.Interface;
using VELVEREN.Win32.BaselineGPO.Model;
using VELVEREN.Win32.Utilities.GenericHelper;
using VELVEREN.Win32.Utilities.Wrapper.Abstract;
using Core.Model;
using Core.Provider;
using Microsoft.Extensions.Logging;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace VELVEREN.Win32.BaselineGPO.Handlers
{
    public class BaselinePayloadHandler : BaselineHandler
    {
        private readonly ILogger<BaselinePayloadHandler> logger;
        private readonly IBaselinePayloadHelper baselinePayloadHelper;
        private readonly IPolicyConflictResolver policyConflictResolver;

        public BaselinePayloadHandler(
            ILogger<BaselinePayloadHandler> logger,
            IFileSystemWrapper fileSystemWrapper,
            IHelper helper,
            VELVEREN.Win32.Utilities.RegistryManager.IRegistryManager registryManager,
            IBaselineSampleV2Reporter baselineSampleV2Reporter,
            IBaselineHelper baselineHelper,
            IBaselineStatusService baselineStatusService,
            ISampleSchedulerProvider sampleSchedulerProvider,
            IBaselinePayloadHelper baselinePayloadHelper,
            IPolicyConflictResolver policyConflictResolver) : base(logger,
                fileSystemWrapper,
                helper,
                registryManager,
                baselineSampleV2Reporter,
                baselineHelper,
                baselineStatusService,
                sampleSchedulerProvider)
        {
            this.logger = logger;
            this.baselinePayloadHelper = baselinePayloadHelper;
            this.policyConflictResolver = policyConflictResolver;

        }

        public override async Task HandleRequestAsync(BaselineRequest request)
        {
            // The incoming request only supplies its Configuration; from here on every check works
            // on the reloaded request.
            request = await baselinePayloadHelper.GetBaselineRequestAsync(request.Configuration, false)
                                                                .ConfigureAwait(false);
            if (request == null)
            {
                logger.LogWarning("No Baseline payload found to process.");
                return;
            }

            // This check comes first, so while the feature is on the LGPO checks and the successor
            // call are skipped entirely.
            if (await baselineHelper.IsBaselineProfileCoexistenceFeatureEnabledAsync()
                                    .ConfigureAwait(false))
            {
                logger.LogDebug("Baseline Profile Coexistance FeatureFlag Enabled.");
                await policyConflictResolver.InstallBaselinesAsync(request)
                                            .ConfigureAwait(false);
            }
            else if (await CanNavigateToLgpoAsync(request).ConfigureAwait(false))
            {
                await NavigateToSuccessorAsync(request, false)
                            .ConfigureAwait(false);
            }
            else
            {
                await NavigateToSuccessorAsync(request, true)
                            .ConfigureAwait(false);
            }
        }

        /// <summary>
        /// A null Baselines list counts as having no LGPO baseline. Otherwise the result is true if
        /// any baseline's template type is in LgpoTemplates.
        /// </summary>
        private bool ContainsLGPO(BaselineRequest request)
        {
            if (request.Baselines == null)
            {
                return false;
            }

            return request.Baselines.Exists(baseline =>
                       LgpoTemplates.Contains(baseline.BaselineTemplateType));
        }

        /// <summary>
        /// The request is checked first, so the status service is only queried when the request
        /// itself has no LGPO baseline.
        /// </summary>
        private async Task<bool> CanNavigateToLgpoAsync(BaselineRequest request)
        {
            if (ContainsLGPO(request))
            {
                return true;
            }

            List<BaselineStatusModel> statuses = await baselineStatusService.GetBaselineStatusesAsync()
                                                      .ConfigureAwait(false);
            // A null or empty status list gives false. A stored LGPO-type status whose Status is
            // not in AppliedStatuses also gives false, because both conditions must hold for the
            // same entry.
            return statuses != null &&
                statuses.Count > 0 &&
                statuses.Any(baseline =>
                    LgpoTemplates.Contains(baseline.BaselineType) &&
                    AppliedStatuses.Contains(baseline.Status)
                );
        }
    }
}
