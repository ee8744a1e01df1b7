/*
 * Runs the create-new-enrollment-user step. It takes the user details collected for this step,
 * copies them into a User inside a CreateUserRequest along with the device identifier, and posts
 * that to the server's createnewenrollmentuser endpoint. A 2xx body is passed to the inherited
 * PrepareNextStepAsync. A non-success status is converted to a friendly error tagged with the step
 * name, and exceptions go to the inherited LogErrorInformation, so Execute returns a Result in
 * every case rather than throwing.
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
    public class CreateNewEnrollmentUserStep : EnrollmentStepHandler
    {
        private readonly IRestClient restClient;
        private readonly ILogger<CreateNewEnrollmentUserStep> logger;
        public CreateNewEnrollmentUserStep(
            IRestClient restClient,
            ILogger<CreateNewEnrollmentUserStep> logger,
            ISerializer serializer,
            IEnrollmentStepFactory enrollmentStepFactory,
            IEnrollmentStatusManager enrollmentStatusManager) : base(logger, serializer, enrollmentStepFactory,
            enrollmentStatusManager)
        {
            // Both dependencies are rejected at construction if null, so Execute can use them
            // without further checks.
            Enforce.NotNull(restClient, nameof(restClient));
            Enforce.NotNull(logger, nameof(logger));
            this.restClient = restClient;
            this.logger = logger;
        }

        public override async Task<Result> Execute()
        {
            var createNewEnrollmentStep = EnrollmentStep.CreateNewEnrollmentUser.GetName();
            logger.LogInformation("{stepName}: STARTED Executing", createNewEnrollmentStep);
            try
            {
                // If the stored input is not a CreateNewEnrollmentUserInput, the as cast yields
                // null and the property reads below throw, which the catch turns into a failed
                // Result.
                var newUserInput = await EnrollmentInputHandler.GetEnrollmentInputAsync(EnrollmentStep.CreateNewEnrollmentUser, ServerStepData).ConfigureAwait(false) as CreateNewEnrollmentUserInput;                
                // Each field of the input, including the password and its confirmation, is copied
                // as is into the User; no value is checked or changed in this step.
                var requestObject = CreateUserRequest.PrepareRequest(EnrollmentContext.DeviceData.Identifier, string.Empty, new User()
                {
                   Username = newUserInput.Username, 
                   Password = newUserInput.Password, 
                   ConfirmPassword = newUserInput.ConfirmPassword, 
                   EmailAddress = newUserInput.EmailAddress, 
                   EmailUserAccount = newUserInput.EmailUserAccount, 
                   MessageType = newUserInput.MessageType, 
                   SecurityType = newUserInput.SecurityType, 
                   AutoGeneratePasswordForBasicUser = newUserInput.AutoGeneratePasswordForBasicUser
                });
                var response = await restClient.PostAsJsonAsync(
                        $"{ServerStepData.ServerUrl}/deviceservices/enrollment/lanvarenenroll.aws/createnewenrollmentuser",
                        requestObject)
                    .ConfigureAwait(false);

                // Only a 2xx status reads the body, which is forwarded unparsed.
                if (response.IsSuccessStatusCode)
                {
                    var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    return await PrepareNextStepAsync(content).ConfigureAwait(false);                   
                }
                var error = await response.GetFriendlyError().SetLocation(createNewEnrollmentStep).ConfigureAwait(false);
                logger.LogError("Create New Enrollment Step: {Error}", error.ToString());
                return Result.Fail(error);               
            }
            catch (Exception ex)
            {
                return LogErrorInformation(createNewEnrollmentStep, ex);
            }
            finally
            {
                // This runs after every return and after the catch, so the ENDED line is logged
                // even on failure.
                logger.LogInformation("{stepName}: ENDED Executing", createNewEnrollmentStep);
            }
        }
    }
}
