/*
 * Produces the input for the SAML authentication step. Only the UI path works: it asks the
 * enrollment UI to open the server-supplied SAML start URL together with a fixed completion URL,
 * waits for the reply and turns its completion flag into a SamlAuthInput. The database path always
 * throws, so silent enrollment cannot pass this step.
 */
namespace EvviNo.Hub.Win32Agent.Enrollment.Business.DataFeeder.Implementation.Steps
{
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

    /// <summary>
    /// Input handler for enrollment step SAML Authentication
    /// </summary>
    public class DoSamlAuthenticationInputHandler : IHandleStepInput
    {
        private readonly IHandlePostEnrollmentUi handlePostEnrollmentUi;

        /// <summary>
        /// Initializes a new instance of the <see cref="DoSamlAuthenticationInputHandler"/> class.
        /// </summary>
        /// <param name="handlePostEnrollmentUi">Handle Post Enrollment Ui.</param>
        public DoSamlAuthenticationInputHandler(IHandlePostEnrollmentUi handlePostEnrollmentUi)
        {
            Enforce.NotNull(handlePostEnrollmentUi, nameof(handlePostEnrollmentUi));
            this.handlePostEnrollmentUi = handlePostEnrollmentUi;
        }

        /// <inheritdoc/>
        public Task<StepInput> GetStepInputFromDatabaseAsync(ServerStepData serverStepData)
        {
            throw new NotSupportedException("SAML Step is not supported in Silent Enrollment.");
        }

        /// <inheritdoc/>
        public async Task<StepInput> GetStepInputFromUserInterfaceAsync(ServerStepData serverStepData)
        {
            Enforce.NotNull(serverStepData.ServerResponse, nameof(serverStepData.ServerResponse));
            var request = new EnrollmentRequest
            {
                Step = HubApi.Enrollment.EnrollmentStep.OpenUrl,
            };

            request.DataField.Add(new EnrollmentDataField() { Field = EnrollmentField.InitiateSamlUrl, FieldValue = serverStepData.ServerResponse.NextStep.InitiateSamlUrl });
            // The completion URL is a constant, not a value from the server response; the UI
            // receives both URLs in the same OpenUrl request.
            request.DataField.Add(new EnrollmentDataField() { Field = EnrollmentField.AuthenticationCompleteUrl, FieldValue = "https://agent.saml.com/AuthenticateComplete" });
            var result = await this.handlePostEnrollmentUi.SendMessageAsync("Evteto.Hub.Enrollment", request).ConfigureAwait(false);

            // The input is labelled with the post-SAML step name, not the step being handled, so
            // the result is tagged for that later step.
            return new SamlAuthInput
            {
                StepName = Entity.EnrollmentStep.PostSamlAuthentication.GetName(),
                IsSamlComplete = bool.Parse(result.GetDataFromResponse(EnrollmentField.IsSamlComplete))
            };
        }
    }
}
