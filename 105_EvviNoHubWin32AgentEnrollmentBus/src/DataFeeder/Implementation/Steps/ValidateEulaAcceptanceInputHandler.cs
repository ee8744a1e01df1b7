/*
 * Shows the server's EULA text to the user and records whether it was accepted. Only the
 * interactive path is supported; the silent path throws. The EULA text from NextStep is sent in a
 * ShowEula request. The reply's IsEulaAccepted field is parsed strictly into a boolean on a
 * ValidateEulaAcceptanceInput named for the ValidateEulaAcceptance business step.
 */
using System;
using System.Threading.Tasks;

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
    public class ValidateEulaAcceptanceInputHandler : IHandleStepInput
    {
        public ValidateEulaAcceptanceInputHandler(IHandlePostEnrollmentUi handlePostEnrollmentUi)
        {
            Enforce.NotNull(handlePostEnrollmentUi, nameof(handlePostEnrollmentUi));

            this.handlePostEnrollmentUi = handlePostEnrollmentUi;
        }

        private readonly IHandlePostEnrollmentUi handlePostEnrollmentUi;

        public Task<StepInput> GetStepInputFromDatabaseAsync(ServerStepData serverStepData)
        {
            // Silent enrollment has no way to accept a EULA, so reaching this step there always
            // throws.
            throw new NotSupportedException("EULA Step is not supported in Silent Enrollment.");
        }

        public async Task<StepInput> GetStepInputFromUserInterfaceAsync(ServerStepData serverStepData)
        {
            Enforce.NotNull(serverStepData.ServerResponse, "Server Response");

            // NextStep is read without its own check, so only ServerResponse is guarded against
            // null here.
            var eulaText = serverStepData.ServerResponse.NextStep.EulaText;
            var enrollmentResponse = new EnrollmentRequest
                                     {
                                         Step = EnrollmentStep.ShowEula
                                     };
            enrollmentResponse.DataField.Add(new EnrollmentDataField
                                             {
                                                 Field = EnrollmentField.EulaText,
                                                 FieldValue = eulaText
                                             });
            var request = enrollmentResponse;
            var clientResponse = await this.handlePostEnrollmentUi.SendMessageAsync("Evteto.Hub.Enrollment", request).ConfigureAwait(false);

            // bool.Parse requires the UI to return the acceptance field. A missing value throws
            // ArgumentNullException, and text other than "true" or "false" (in any casing) throws
            // FormatException. Either one fails the step rather than defaulting to declined.
            var stepInput = new ValidateEulaAcceptanceInput
                            {
                                StepName = Entity.EnrollmentStep.ValidateEulaAcceptance.GetName(),
                                IsEulaAccepted = bool.Parse(clientResponse.GetDataFromResponse(EnrollmentField.IsEulaAccepted))
                            };

            return stepInput;
        }
    }
}
