/*
 * Builds the input for the privacy/analytics consent step. The silent path shows nothing and
 * returns a GdprInput with both choices left null. The interactive path copies ShowPrivacyPage,
 * CollectAnalytics and PrivacyLink from the server's NextStep into a ShowGdpr request for the UI.
 * It reads the two acceptance fields from the reply into nullable booleans. The result keeps three
 * states per choice: accepted, declined, or not given.
 */
using System.Threading.Tasks;

using Microsoft.Extensions.Logging;

using EvviNo.Hub.HubApi.Enrollment;
using EvviNo.Hub.Win32Agent.ClientCommunication;
using EvviNo.Hub.Win32Agent.ClientCommunication.Entity;
using EvviNo.Hub.Win32Agent.Common.Util;
using EvviNo.Hub.Win32Agent.Enrollment.Business.DataFeeder.Abstract;
using EvviNo.Hub.Win32Agent.Enrollment.Business.Entity.InputEntity;
using EvviNo.Hub.Win32Agent.Enrollment.Business.Entity.ServerData;

namespace EvviNo.Hub.Win32Agent.Enrollment.Business.DataFeeder.Implementation.Steps
{
    public class GdprStepInputHandler : IHandleStepInput
    {
        public GdprStepInputHandler(IHandlePostEnrollmentUi handlePostEnrollmentUi, ILogger<GdprStepInputHandler> logger)
        {
            Enforce.NotNull(handlePostEnrollmentUi, nameof(handlePostEnrollmentUi));

            this.handlePostEnrollmentUi = handlePostEnrollmentUi;
            this.logger = logger;
        }

        private readonly IHandlePostEnrollmentUi handlePostEnrollmentUi;
        private readonly ILogger<GdprStepInputHandler> logger;

        public Task<StepInput> GetStepInputFromDatabaseAsync(ServerStepData serverStepData)
        {
            this.logger.LogInformation("GDPR Screens are Skipped for Silent Enrollment");
            // The cast is needed because Task.FromResult infers its type argument from the value
            // it is given. Without the cast it would produce Task<GdprInput>, and Task<T> is not
            // covariant, so that would not convert to Task<StepInput>. Both flags are null,
            // meaning no choice was made.
            return Task.FromResult((StepInput)new GdprInput
                                              {
                                                  IsPrivacyAccepted = null, IsAnalyticsAccepted = null
                                              });
        }

        public async Task<StepInput> GetStepInputFromUserInterfaceAsync(ServerStepData serverStepData)
        {
            // Both checks run before anything touches NextStep, so a missing response or next step
            // fails here with a named argument rather than deeper inside the field building.
            Enforce.NotNull(serverStepData.ServerResponse, nameof(serverStepData.ServerResponse));
            Enforce.NotNull(serverStepData.ServerResponse.NextStep, nameof(serverStepData.ServerResponse.NextStep));

            var enrollmentResponse = new EnrollmentRequest
                                     {
                                         Step = EnrollmentStep.ShowGdpr
                                     };
            // The first two values are sent as their ToString text, while PrivacyLink is passed
            // through unchanged.
            enrollmentResponse.DataField.Add(new EnrollmentDataField
                                             {
                                                 Field = EnrollmentField.ShowPrivacyPage,
                                                 FieldValue = serverStepData.ServerResponse.NextStep.ShowPrivacyPage.ToString()
                                             });
            enrollmentResponse.DataField.Add(new EnrollmentDataField
                                             {
                                                 Field = EnrollmentField.CollectAnalytics,
                                                 FieldValue = serverStepData.ServerResponse.NextStep.CollectAnalytics.ToString()
                                             });
            enrollmentResponse.DataField.Add(new EnrollmentDataField
                                             {
                                                 Field = EnrollmentField.PrivacyLink,
                                                 FieldValue = serverStepData.ServerResponse.NextStep.PrivacyLink
                                             });
            var clientResponse = await this.handlePostEnrollmentUi.SendMessageAsync("Evteto.Hub.Enrollment", enrollmentResponse).ConfigureAwait(false);

            // If the reply lacks a field or leaves it blank, that choice becomes null below
            // instead of being parsed.
            var isPrivacyAccepted = clientResponse.GetDataFromResponse(EnrollmentField.IsPrivacyAccepted);
            var isAnalyticsAccepted = clientResponse.GetDataFromResponse(EnrollmentField.IsAnalyticsAccepted);

            // Blank or whitespace maps to null. Otherwise bool.Parse accepts "true" or "false" in
            // any casing and surrounding whitespace. For example, " True " gives true and "" gives
            // null, while "yes" throws FormatException and fails the step.
            return new GdprInput
                   {
                       IsPrivacyAccepted = !string.IsNullOrWhiteSpace(isPrivacyAccepted) ? bool.Parse(isPrivacyAccepted) : null,
                       IsAnalyticsAccepted = !string.IsNullOrWhiteSpace(isAnalyticsAccepted) ? bool.Parse(isAnalyticsAccepted) : null
                   };
        }
    }
}
