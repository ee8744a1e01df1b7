/*
 * Runs the SAML authentication step, which only checks the result of a sign-in done elsewhere. The
 * step input must report IsSamlComplete; otherwise a SAML_AUTH_ERROR failure is returned without
 * contacting the server. When it is complete, the device identifier, session id and group id are
 * posted to the server's getpostsamlenrollmentstep endpoint, and a 2xx body is passed to the
 * inherited PrepareNextStepAsync. Non-success statuses and exceptions both become failed Results
 * tagged with the step name.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using VELVEREN.Win32.Utilities.EnrollmentStatusManager;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.Win32Agent.Common.Error;
using EvviNo.Hub.Win32Agent.Common.FuncResult;
using EvviNo.Hub.Win32Agent.Common.Rest;
using EvviNo.Hub.Win32Agent.Common.Serializer;
using EvviNo.Hub.Win32Agent.Common.Util;
using EvviNo.Hub.Win32Agent.Enrollment.Business.Entity;
using EvviNo.Hub.Win32Agent.Enrollment.Business.Entity.InputEntity;
using EvviNo.Hub.Win32Agent.Enrollment.Business.Execution.Abstract;
using EvviNo.Hub.Win32Agent.Enrollment.Business.RequestModels;

namespace EvviNo.Hub.Win32Agent.Enrollment.Business.Execution.Implementation
{
    public class DoSamlAuthenticationStep : EnrollmentStepHandler
    {
        private readonly IRestClient restClient;
        private readonly ILogger<DoSamlAuthenticationStep> logger;

        public DoSamlAuthenticationStep(
            IRestClient restClient,
            ILogger<DoSamlAuthenticationStep> logger,
            ISerializer serializer,
            IEnrollmentStepFactory enrollmentStepFactory,
            IEnrollmentStatusManager enrollmentStatusManager) : base(logger, serializer, enrollmentStepFactory,
            enrollmentStatusManager)
        {
            Enforce.NotNull(restClient, nameof(restClient));
            Enforce.NotNull(logger, nameof(logger));
            this.restClient = restClient;
            this.logger = logger;
        }

        public override async Task<Result> Execute()
        {
            var doSamlAuthenticationStep = EnrollmentStep.DoSamlAuthentication.GetName();
            logger.LogInformation("{stepName}: STARTED Executing", doSamlAuthenticationStep);
            try
            {              
                //Only one available option SamlCompleted for now .As it completes in browser now.
                if (!((await EnrollmentInputHandler
                    .GetEnrollmentInputAsync(EnrollmentStep.DoSamlAuthentication, ServerStepData)
                    .ConfigureAwait(false)) as SamlAuthInput).IsSamlComplete)
                {
                    // The error is built from the value and friendly message of
                    // ErrorCode.SAML_AUTH_ERROR, with the step name as location, and no request is
                    // sent in this case.
                    var errorResponse = HubErrorResponse.Create(ErrorCode.SAML_AUTH_ERROR.GetVal(),
                        ErrorCode.SAML_AUTH_ERROR
                            .GetFriendlyErrMsg(), doSamlAuthenticationStep);
                    logger.LogError("Saml error Response:{Response}", errorResponse.ToString());
                    return Result.Fail(errorResponse);
                }
                
                // Unlike the plain posts in the other steps, this request also carries
                // ServerStepData.GroupId.
                var requestObject = PostSamlEnrollmentRequest.PrepareRequest(EnrollmentContext.DeviceData.Identifier, ServerStepData.SessionId, ServerStepData.GroupId);
                var response = await restClient.PostAsJsonAsync(
                    $"{ServerStepData.ServerUrl}/deviceservices/enrollment/lanvarenenroll.aws/getpostsamlenrollmentstep",
                        requestObject)
                    .ConfigureAwait(false);
                // Disposing the response releases its content once the body has been read or the
                // error built, on both the success and the failure returns.
                using (response)
                {
                    if (response.IsSuccessStatusCode)
                    {
                        var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                        return await PrepareNextStepAsync(content).ConfigureAwait(false);
                    }
                    var error = await response.GetFriendlyError().SetLocation(doSamlAuthenticationStep).ConfigureAwait(false);
                    logger.LogError("DoSaml Authentication Step: {Error}", error.ToString());
                    return Result.Fail(error); 
                }
            }
            catch (Exception ex)
            {
                return LogErrorInformation(doSamlAuthenticationStep, ex);
            }
            finally
            {
                // This is logged after every return, including the early SAML failure and the
                // catch path.
                logger.LogInformation("{stepName}: ENDED Executing", doSamlAuthenticationStep);
            }
        }
    }
}
