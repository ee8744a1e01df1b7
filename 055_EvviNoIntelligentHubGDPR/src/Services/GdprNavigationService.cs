/*
 * Routes navigation into the privacy pages and answers the enrollment request that started them.
 * NavigateToNextPage reads an optional request id. It uses the request's fields to decide which
 * pages to show or to bypass them entirely, and it stores the id and step in fields. When a
 * NavigateOutOfGdprEvent arrives through the messenger, NavigateOutOfGdpr uses those fields to
 * send the completed response with the user's choices. If there is no request, it asks for the
 * account dialog instead, and in both cases it then goes back. The messenger registration made in
 * the constructor lasts until Dispose.
 */
using System;
using Microsoft.Toolkit.Mvvm.Messaging;
using EvviNo.Hub.HubApi.Enrollment;
using EvviNo.Hub.Sdk.Navigation;
using EvviNo.Hub.Sdk.Validation;
using EvviNo.IntelligentHub.GDPR.Enums;
using EvviNo.IntelligentHub.GDPR.Events;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Extensions;
using EvviNo.IntelligentHub.Modules.Infra.Contract.HubClientPlatformCommunication;
using EvviNo.IntelligentHub.Modules.Infra.Contract.HubClientPlatformCommunication.Extensions;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Settings;
using EvviNo.IntelligentHub.Modules.Infra.Logic.Services;

namespace EvviNo.IntelligentHub.GDPR.Services
{
    public class GdprNavigationService : HubNavigationService, IDisposable, IGdprNavigationService
    {
        private bool disposedValue;
        /// <summary>
        /// Id of the enrollment request being served; it is null or empty when none is pending, and
        /// NavigateOutOfGdpr uses that to pick its branch.
        /// </summary>
        private string requestId;
        private EnrollmentStep requestStep;
        private IAppSettings AppSettings { get; }

        private IHubMessageQueue HubMessageQueue { get; }

        private IPrivacySettings PrivacySettings { get; }

        public GdprNavigationService(
            INavigationService navigationService,
            IUIDispatcher uiDispatcher,
            IAppSettings appSettings,
            IHubMessageQueue hubMessageQueue,
            IMessenger messenger,
            IPrivacySettings privacySettings) : base(navigationService, uiDispatcher, messenger)
        {
            Validator.ValidateObject(appSettings, nameof(appSettings));
            Validator.ValidateObject(hubMessageQueue, nameof(hubMessageQueue));
            Validator.ValidateObject(privacySettings, nameof(privacySettings));

            AppSettings = appSettings;
            HubMessageQueue = hubMessageQueue;
            PrivacySettings = privacySettings;

            Messenger.Register<GdprNavigationService, NavigateOutOfGdprEvent>(this, (obj, @event) => { NavigateOutOfGdpr(); });
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public override void NavigateToNextPage(Modules.Infra.Contract.Navigation.Experience nextPage, object param = null, bool forceNavigate = false)
        {
            // Without a request id all three pages are shown; with one, the request's fields
            // decide.
            bool showPrivacyDetails = true;
            bool showDataAnalyticDetails = true;
            bool showCoverPage = true;

            if (param is Modules.Infra.Contract.Models.NavigationParameters navigationParameters
                && navigationParameters.ContainsKey("REQUEST_ID"))
            {
                // Kept even when the queue has no such request; in that case the flags stay true
                // and only the cover page is dropped.
                requestId = navigationParameters.GetValue<string>("REQUEST_ID");
                if (HubMessageQueue.TryGetRequest<EnrollmentRequest>(requestId, out var request))
                {
                    requestStep = request.Step;

                    bool value;
                    // A field counts as true only if it parses as a bool and is true: "True" or
                    // "true" give true, while an unparsable value such as "yes" gives false.
                    showPrivacyDetails = bool.TryParse(request.GetFieldValue(EnrollmentField.ShowPrivacyPolicyPage), out value) && value;
                    showDataAnalyticDetails = bool.TryParse(request.GetFieldValue(EnrollmentField.ShowIntelAnalyticsPage), out value) && value;
                    AppSettings.EmployerPrivacyPolicyUrl = request.GetFieldValue(EnrollmentField.EmployerPrivacyPolicy);

                    if (!showPrivacyDetails && !showDataAnalyticDetails)
                    {
                        // Bypass GDPR
                        HubMessageQueue.SendResponse(requestId, new EnrollmentResponse
                        {
                            Step = requestStep,
                            Action = StepAction.Bypass
                        });
                        // Cleared so that a later NavigateOutOfGdprEvent does not answer this
                        // request a second time.
                        requestId = string.Empty;
                        return;
                    }
                }

                // A request-driven flow never shows the cover page.
                showCoverPage = false;
            }

            var config = new GdprViewConfig
            {
                ShowCoverPage = showCoverPage,
                ShowPrivacyDetailsPage = showPrivacyDetails,
                ShowDataAnalyticsPage = showDataAnalyticDetails
            };

            // The view config replaces the caller's param, so the pages receive only these flags.
            base.NavigateToNextPage(nextPage, config, forceNavigate);
        }


        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    // Unregistering here stops the messenger from calling NavigateOutOfGdpr on a
                    // disposed service.
                    Messenger.Unregister<NavigateOutOfGdprEvent>(this);
                }

                disposedValue = true;
            }
        }

        private void NavigateOutOfGdpr()
        {
            if (string.IsNullOrEmpty(requestId))
            {
                Messenger.Send(new ShowAccountDialogEvent());
            }
            else
            {
                var response = new EnrollmentResponse
                {
                    Step = requestStep,
                    Action = StepAction.Completed
                };
                response.DataField.Add(new EnrollmentDataField { Field = EnrollmentField.PrivacyPolicyAccepted, FieldValue = PrivacySettings.PrivacyDetailsAccepted.ToString() });
                // Optin equals Enabled, so an opted-in user is reported as "True" and NotNow is
                // reported as "False".
                response.DataField.Add(new EnrollmentDataField { Field = EnrollmentField.IntelAnalyticsEnabled, FieldValue = (PrivacySettings.DataAnalyticsPreference == DataAnalyticsStates.Enabled).ToString() });
                HubMessageQueue.SendResponse(requestId, response);
                requestId = string.Empty;
            }
            // Runs in both branches, after the response or the dialog message has been sent.
            Modules.Infra.Contract.Navigation.Experience.GoBack();
        }
    }
}
