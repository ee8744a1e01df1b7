/*
 * Shows the end-user license agreement during reassignment and reports whether the user accepted
 * it. The text is read from eula_content.txt next to the running assembly and sent to the UI
 * handler as a EulaUserConsent request, and the EnrollStatusBeacon field of the reply decides the
 * result. It also forwards a validation-success notice to the same UI handler.
 */
namespace EvviNo.Hub.Win32Agent.Reassignment.UserReassignment
{
    using System;
    using System.Threading.Tasks;
    using VELVEREN.Win32.Utilities.Wrapper.Abstract;
    using HubApi.Enrollment;
    using EvviNo.Hub.Win32Agent.ClientCommunication.Entity;
    using EvviNo.Hub.Win32Agent.Reassignment.UserInterfaceCommunication;

    /// <summary>
    /// This class holds methods to handle the eula on Reassignment
    /// </summary>
    public class ReassignmentEulaHandler : IHandleReassignmentEula
    {
        private readonly IHandleReassignmentUi reassignmentUiHandler;
        private readonly IFileSystemWrapper fileSystemWrapper;

        /// <summary>
        /// Initializes a new instance of the <see cref="ReassignmentEulaHandler"/> class.
        /// </summary>
        /// <param name="reassignmentUiHandler">Handle the user interactions</param>
        /// <param name="fileSystemWrapper">File system wrapper</param>
        public ReassignmentEulaHandler(IHandleReassignmentUi reassignmentUiHandler, IFileSystemWrapper fileSystemWrapper)
        {
            this.reassignmentUiHandler = reassignmentUiHandler;
            this.fileSystemWrapper = fileSystemWrapper;
        }

        /// <inheritdoc/>
        public Task<bool> ShowReassignmentEulaAsync()
        {
            // The path is built from the executing assembly's directory, so the text file must sit
            // beside it. A read failure is not caught here.
            var eulaContents = this.fileSystemWrapper.ReadAllText(System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + @"\eula_content.txt");

            var request = new EnrollmentRequest
            {
                Step = EnrollmentStep.EulaUserConsent,
            };
            // The EULA text travels in the EnrollMode field of the request.
            request.DataField.Add(new EnrollmentDataField { Field = EnrollmentField.EnrollMode, FieldValue = eulaContents });
            return this.GetEulaResponseAsync(request);
        }

        /// <inheritdoc/>
        public Task PublishValidationMessageToUiAsync()
        {
            return this.reassignmentUiHandler.PublishValidationSuccessAsync();
        }

        private async Task<bool> GetEulaResponseAsync(EnrollmentRequest request)
        {
            var response = await this.reassignmentUiHandler.GetUserInputsForReassignmentAsync(request).ConfigureAwait(false);
            // A null reply counts as declined. Convert.ToBoolean turns a null field into false and
            // throws FormatException for any text other than "True" or "False" in any letter case.
            return response != null && Convert.ToBoolean(response.GetDataFromResponse(EnrollmentField.EnrollStatusBeacon));
        }
    }
}
