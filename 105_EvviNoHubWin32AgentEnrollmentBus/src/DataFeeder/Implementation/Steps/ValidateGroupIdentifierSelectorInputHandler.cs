using System;
using System.Linq;
using System.Threading.Tasks;
using EvviNo.Hub.Win32Agent.ClientCommunication;
using EvviNo.Hub.Win32Agent.ClientCommunication.Entity;
using EvviNo.Hub.Win32Agent.Common.Util;
using EvviNo.Hub.Win32Agent.Enrollment.Business.DataFeeder.Abstract;
using EvviNo.Hub.Win32Agent.Enrollment.Business.Entity;
using EvviNo.Hub.Win32Agent.Enrollment.Business.Entity.InputEntity;
using EvviNo.Hub.Win32Agent.Enrollment.Business.Entity.ServerData;
using HubApiEnrollment = EvviNo.Hub.HubApi.Enrollment;

namespace EvviNo.Hub.Win32Agent.Enrollment.Business.DataFeeder.Implementation.Steps
{
    /// <summary>
    /// This class contains properties and methods which are used to get the details for ValidateGroupIdentifierSelector input.
    /// </summary>
    public class ValidateGroupIdentifierSelectorInputHandler : IHandleStepInput
    {
        /// <summary>
        /// The handle post enrollment user interface
        /// </summary>
        private readonly IHandlePostEnrollmentUi handlePostEnrollmentUi;

        /// <summary>
        /// Initializes a new instance of the <see cref="ValidateGroupIdentifierSelectorInputHandler" /> class.
        /// </summary>
        /// <param name="handlePostEnrollmentUi">The handle post enrollment user interface.</param>
        /// <exception cref="ArgumentNullException">Handle post enrollment user interface should not be null.</exception>
        public ValidateGroupIdentifierSelectorInputHandler(IHandlePostEnrollmentUi handlePostEnrollmentUi)
        {
            Enforce.NotNull(handlePostEnrollmentUi, nameof(handlePostEnrollmentUi));
            this.handlePostEnrollmentUi = handlePostEnrollmentUi;
        }

        /// <summary>
        /// Gets the Step Input from database asynchronous.
        /// </summary>
        /// <param name="serverStepData">The server step data.</param>
        /// <returns>An instance of <see cref="StepInput" /> containing the inputs for ValidateGroupIdentifierSelector step.</returns>
        /// <exception cref="NotSupportedException">Group Identifier Selector is not supported in Silent Enrollment.</exception>
        public Task<StepInput> GetStepInputFromDatabaseAsync(ServerStepData serverStepData)
        {
            throw new NotSupportedException("Group Identifier Selector Step is not supported in Silent Enrollment.");
        }

        /// <summary>
        /// Gets the Step Input from UI.
        /// </summary>
        /// <param name="serverStepData">The server step data.</param>
        /// <returns>An instance of <see cref="StepInput" /> containing the inputs for ValidateGroupIdentifierSelector step.</returns>
        public async Task<StepInput> GetStepInputFromUserInterfaceAsync(ServerStepData serverStepData)
        {
            Enforce.NotNull(serverStepData.ServerResponse, nameof(serverStepData.ServerResponse));
            var groupIdDictionary = serverStepData.ServerResponse.NextStep.Groups;

            HubApiEnrollment.EnrollmentRequest hubEnrollment = new HubApiEnrollment.EnrollmentRequest()
            {
                Step = HubApiEnrollment.EnrollmentStep.ValidateGroupIdentifierSelector,
                DataSelection =
                {
                    new HubApiEnrollment.DataSelection
                    {
                        Field = HubApiEnrollment.EnrollmentField.Lg,
                        Value = { groupIdDictionary.Keys },
                        DefaultValue = groupIdDictionary.Keys.First(),
                    },
                },
            };

            hubEnrollment.AddTenantUrl(serverStepData.ServerResponse.NextStep);

            HubApiEnrollment.EnrollmentResponse hubApiResponse = await handlePostEnrollmentUi
            .SendMessageAsync("Evteto.Hub.Enrollment", hubEnrollment)
            .ConfigureAwait(false);

            serverStepData.GroupId = hubApiResponse.GetDataFromResponse(HubApiEnrollment.EnrollmentField.Lg);

            var groupUuid = hubApiResponse.GetDataFromResponse(HubApiEnrollment.EnrollmentField.Lg);

            return new ValidateGroupIdentifierSelectorInput
            {
                StepName = EnrollmentStep.ValidateGroupIdentifierSelector.GetName(),
                Lg = groupIdDictionary[groupUuid],
            };
        }
    }
}
