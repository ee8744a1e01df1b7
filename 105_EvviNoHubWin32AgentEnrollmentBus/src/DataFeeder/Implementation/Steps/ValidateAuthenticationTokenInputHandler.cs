/*
 * Collects the authentication token for the token-validation step. Only the interactive path
 * exists; the silent path throws. From the server's last response it takes an error notification
 * when the status was not Success, and a captcha value when one is required. It sends these with
 * the tenant URL in a ShowAuthentication request to the UI. It then packs the returned captcha and
 * token, plus the local device family name, into a ValidateAuthenticationTokenInput.
 */
using System;
using System.Threading.Tasks;

using VELVEREN.Win32.Utilities.GenericHelper;

using EvviNo.Hub.HubApi.Enrollment;
using EvviNo.Hub.Win32Agent.ClientCommunication;
using EvviNo.Hub.Win32Agent.ClientCommunication.Entity;
using EvviNo.Hub.Win32Agent.Common.Util;
using EvviNo.Hub.Win32Agent.Enrollment.Business.DataFeeder.Abstract;
using EvviNo.Hub.Win32Agent.Enrollment.Business.Entity;
using EvviNo.Hub.Win32Agent.Enrollment.Business.Entity.InputEntity;
using EvviNo.Hub.Win32Agent.Enrollment.Business.Entity.ServerData;
using EvviNo.Hub.Win32Agent.Enrollment.Business.ResponseModels;
using EnrollmentStep = EvviNo.Hub.HubApi.Enrollment.EnrollmentStep;

namespace EvviNo.Hub.Win32Agent.Enrollment.Business.DataFeeder.Implementation.Steps
{
    public class ValidateAuthenticationTokenInputHandler : IHandleStepInput
    {
        public ValidateAuthenticationTokenInputHandler(IHandlePostEnrollmentUi handlePostEnrollmentUi, IHelper helper)
        {
            Enforce.NotNull(handlePostEnrollmentUi, nameof(handlePostEnrollmentUi));

            this.handlePostEnrollmentUi = handlePostEnrollmentUi;
            this.helper = helper;
        }

        private readonly IHandlePostEnrollmentUi handlePostEnrollmentUi;
        private readonly IHelper helper;

        public Task<StepInput> GetStepInputFromDatabaseAsync(ServerStepData serverStepData)
        {
            // Any caller running silent enrollment must avoid this step or handle this exception,
            // since no stored token exists to fall back on.
            throw new NotSupportedException("Token based authentication is not supported in Silent Enrollment.");
        }

        public async Task<StepInput> GetStepInputFromUserInterfaceAsync(ServerStepData serverStepData)
        {
            Enforce.NotNull(serverStepData.ServerResponse, nameof(serverStepData.ServerResponse));

            // Both start empty, so the UI request always has a captcha field and an error message,
            // holding blank text when there is nothing to show.
            var errorMessage = string.Empty;
            var captchaValue = string.Empty;

            // A non-Success status here means the previous attempt was rejected, so the server's
            // notification is shown on the re-displayed authentication screen.
            if (serverStepData.ServerResponse.Status.Code != EnrollmentStepStatus.Success)
            {
                errorMessage = serverStepData.ServerResponse.Status.Notification;
            }

            // The captcha value is only forwarded when the server asks for it; otherwise the field
            // goes out empty.
            if (serverStepData.ServerResponse.NextStep.IsCaptchaRequired)
            {
                captchaValue = serverStepData.ServerResponse.NextStep.CaptchaValue;
            }

            var enrollmentResponse = new EnrollmentRequest
                                     {
                                         Step = EnrollmentStep.ShowAuthentication
                                     };
            enrollmentResponse.DataField.Add(new EnrollmentDataField
                                             {
                                                 Field = EnrollmentField.CaptchaValue,
                                                 FieldValue = captchaValue
                                             });
            enrollmentResponse.CachedData = new EnrollmentData
                                            {
                                                ErrorMessage = errorMessage
                                            };

            // AddTenantUrl is called before sending so that whatever it adds from NextStep travels
            // with this same request.
            enrollmentResponse.AddTenantUrl(serverStepData.ServerResponse.NextStep);

            var clientResponse = await this.handlePostEnrollmentUi.SendMessageAsync("Evteto.Hub.Enrollment", enrollmentResponse).ConfigureAwait(false);

            // Two step types are in play. The alias makes the bare EnrollmentStep the UI-facing
            // one used above, while Entity.EnrollmentStep names the business step recorded in
            // StepName. The captcha and token are passed on exactly as the UI returned them, with
            // no check.
            var localInput = new ValidateAuthenticationTokenInput
                             {
                                 StepName = Entity.EnrollmentStep.ValidateAuthenticationToken.GetName(),
                                 CaptchaValue = clientResponse.GetDataFromResponse(EnrollmentField.CaptchaValue),
                                 Token = clientResponse.GetDataFromResponse(EnrollmentField.AuthenticationToken),
                                 DeviceModel = this.helper.GetDeviceFamilyName()
                             };

            return localInput;
        }
    }
}
