/*
 * Answers web-view queries about which requested apps are entitled and their install status, and
 * shows error dialogs. GetAppStatuses narrows the full entitlement list to the requested app IDs
 * and maps each status with ToGBAppInstallStatus. ShowError forwards an error code to the dialog
 * service. Both methods log and swallow exceptions, so callers get a possibly partial list or a
 * completed task instead of a throw. The endpoint set is only stored and exposed through
 * WsEndpoints.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using EvviNo.Hub.Sdk.Validation;
using EvviNo.IntelligentHub.App.Logic.Extensions;
using EvviNo.IntelligentHub.App.Logic.Interfaces;
using EvviNo.IntelligentHub.App.Logic.Models.Catalog;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Enums;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Extensions;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Settings;

namespace EvviNo.IntelligentHub.App.Logic.Services
{
    public class GbWebViewBaseHelper : IGbWebViewBaseHelper
    {
        public GbWebViewBaseHelper(ILogger<GbWebViewBaseHelper> logger,
                                    IEntitlementDbService entitlementsService,
                                    IErrorMessageDialogService errorMessageDialogService,
                                    IWsEndpoints wsEndpoints)
        {
            Validator.ValidateObject(logger, nameof(logger));
            Validator.ValidateObject(entitlementsService, nameof(entitlementsService));
            Validator.ValidateObject(errorMessageDialogService, nameof(errorMessageDialogService));
            Validator.ValidateObject(wsEndpoints, nameof(wsEndpoints));

            Logger = logger;
            EntitlementsService = entitlementsService;
            ErrorMessageDialogService = errorMessageDialogService;
            WsEndpoints = wsEndpoints;
        }

        /// <summary>
        /// This is the only dependency exposed publicly, and the methods in this class never read
        /// it.
        /// </summary>
        public IWsEndpoints WsEndpoints { get; }
        private ILogger<GbWebViewBaseHelper> Logger { get; }
        private IEntitlementDbService EntitlementsService { get; }
        private IErrorMessageDialogService ErrorMessageDialogService { get; }

        public List<AppInstallStatus> GetAppStatuses(string[] appIds)
        {
            List<AppInstallStatus> appInstallStatuses = new List<AppInstallStatus>();

            try
            {
                // The template is built with escaped braces, so the placeholder is {appIDs}. A
                // null appIds throws inside string.Join, lands in the catch and returns an empty
                // list.
                Logger.LogInformation($"AppIds sent by GB are : {{appIDs}}", string.Join(", ", appIds));
                // The match is an exact, case-sensitive Equals. Results come one per matching
                // entitlement record, not one per requested ID. Example: appIds {"a","b"} against
                // entitlements a and c yields one status for a, and b is simply absent.
                EntitlementsService.GetAllEntitlements().Where(x => appIds.Any(y => y.Equals(x.AppId))).ToList()
                    .ForEach(x =>
                    {
                        appInstallStatuses.Add(new AppInstallStatus
                        {
                            AppId = x.AppId,
                            Status = x.Status.ToGBAppInstallStatus(),
                        });
                    });
            }
            catch (Exception ex)
            {
                // ToList runs before any item is added. A failure there returns an empty list,
                // while a failure while mapping returns the statuses added so far.
                Logger.LogError(ex, nameof(GetAppStatuses));
            }

            return appInstallStatuses;
        }

        /// <summary>
        /// Defaults to None when no code is passed. Exceptions from the dialog service are logged
        /// and not rethrown.
        /// </summary>
        public async Task ShowError(AuthenticationRegistrationErrorCodes errorCode = AuthenticationRegistrationErrorCodes.None)
        {
            try
            {
                await ErrorMessageDialogService.ShowError(errorCode);
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, nameof(ShowError));
            }
        }
    }
}
