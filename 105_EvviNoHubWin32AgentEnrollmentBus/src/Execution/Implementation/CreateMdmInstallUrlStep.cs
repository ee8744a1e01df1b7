/*
 * Runs the create-Mdm-install-URL enrollment step by posting only the device identifier and
 * session id to the server's createmdminstallurl endpoint, without reading any user input. A 2xx
 * response body goes to the inherited PrepareNextStepAsync. A non-success status becomes a
 * friendly error tagged with the step name, and any exception is passed to the inherited
 * LogErrorInformation, so every outcome comes back as a Result.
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
using EvviNo.Hub.Win32Agent.Enrollment.Business.Execution.Abstract;
using EvviNo.Hub.Win32Agent.Enrollment.Business.RequestModels;


namespace EvviNo.Hub.Win32Agent.Enrollment.Business.Execution.Implementation
{
    public class CreateMdmInstallUrlStep : EnrollmentStepHandler
    {
        private readonly IRestClient restClient;
        private readonly ILogger<CreateMdmInstallUrlStep> logger;

        public CreateMdmInstallUrlStep(
            IRestClient restClient,
            ILogger<CreateMdmInstallUrlStep> logger,
            ISerializer serializer,
            IEnrollmentStepFactory enrollmentStepFactory,
            IEnrollmentStatusManager enrollmentStatusManager) : base(logger, serializer, enrollmentStepFactory,
            enrollmentStatusManager)
        {
            Enforce.NotNull(restClient, nameof(restClient));
            this.restClient = restClient;
            this.logger = logger;
        }

        public override async Task<Result> Execute()
        {
             var createMdmStep = EnrollmentStep.CreateMdmInstallUrl.GetName();
             logger.LogInformation("{stepName}: STARTED Executing", createMdmStep);
             try
             {
                 // The device identifier comes from the shared EnrollmentContext and the session
                 // id from ServerStepData; if either holder is null, the exception thrown here is
                 // handled by the catch.
                 var requestObject = MdmInstallUrlRequest.PrepareRequest(EnrollmentContext.DeviceData.Identifier, ServerStepData.SessionId);
                 var response = await restClient.PostAsJsonAsync(
                     $"{ServerStepData.ServerUrl}/deviceservices/enrollment/lanvarenenroll.aws/createmdminstallurl",
                     requestObject).ConfigureAwait(false);
                 if (response.IsSuccessStatusCode)
                 {
                     var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);                 
                     return await PrepareNextStepAsync(content).ConfigureAwait(false);                   
                 }
                 // A non-success status does not throw; it is converted into an error whose
                 // location is the step name, then logged and returned as a failure.
                 var error = await response.GetFriendlyError().SetLocation(createMdmStep).ConfigureAwait(false);
                 logger.LogError("CreateMdm Install URL Step: {Error}", error.ToString());
                 return Result.Fail(error);               
             }
             catch (Exception ex)
             {
                 return LogErrorInformation(createMdmStep, ex);
             }
             finally
             {
                 // This is logged on every exit path, including returns from inside try and catch.
                 logger.LogInformation("{stepName}: ENDED Executing", createMdmStep);
             }
        }
    }
}
