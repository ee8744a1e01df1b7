/*
 * Shows the server's enrollment-blocked message to the user and ends this step with a failure.
 * Execute reads the message from the server response held in ServerStepData and turns its markup
 * into plain text with StripHTML. It sends that text to the post-enrollment UI as an error console
 * message, then returns a failed Result carrying the EnrollmentBlockerFound code and the same
 * text. Any exception goes to the base class's LogErrorInformation instead, and the start and end
 * of the step are logged either way.
 */
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.Win32Agent.ClientCommunication;
using EvviNo.Hub.Win32Agent.Common.Error;
using EvviNo.Hub.Win32Agent.Common.FuncResult;
using EvviNo.Hub.Win32Agent.Common.Serializer;
using EvviNo.Hub.Win32Agent.Common.Util;
using EvviNo.Hub.Win32Agent.Enrollment.Business.Entity;
using EvviNo.Hub.Win32Agent.Enrollment.Business.Execution.Abstract;
using VELVEREN.Win32.Utilities.EnrollmentStatusManager;
using HubApiEnrollment = EvviNo.Hub.HubApi.Enrollment;

namespace EvviNo.Hub.Win32Agent.Enrollment.Business.Execution.Implementation
{
    /// <summary>
    /// Handler for EnrollmentBlocked step of enrollment
    /// </summary>
    public class EnrollmentBlockedStep : EnrollmentStepHandler
    {
        private readonly IHandlePostEnrollmentUi handlePostEnrollmentUi;
        private readonly ILogger<EnrollmentBlockedStep> logger;

        /// <summary>
        ///     Initializes a new instance of the <see cref="EnrollmentBlockedStep" /> class.
        /// </summary>
        /// <param name="handlePostEnrollmentUi">The handle post enrollment UI.</param>
        /// <param name="logger">The logger.</param>
        public EnrollmentBlockedStep(IHandlePostEnrollmentUi handlePostEnrollmentUi, ILogger<EnrollmentBlockedStep> logger,
            ISerializer serializer, IEnrollmentStepFactory enrollmentStepFactory, IEnrollmentStatusManager enrollmentStatusManager) : base(logger, serializer, enrollmentStepFactory, enrollmentStatusManager)
        {
            Enforce.NotNull(handlePostEnrollmentUi, nameof(handlePostEnrollmentUi));
            Enforce.NotNull(logger, nameof(logger));

            this.handlePostEnrollmentUi = handlePostEnrollmentUi;
            this.logger = logger;
        }

        /// <summary>
        ///     Executes the EnrollmentBlocked Step
        /// </summary>
        /// <returns>return the Enrollment status</returns>
        public override async Task<Result> Execute()
        {
            var stepName = EnumExtensions.GetName(EnrollmentStep.EnrollmentBlocked);
            logger.LogInformation("{stepName}: STARTED Executing", stepName);
            try
            {
                // The stripped text is used twice, once for the UI message and once for the error,
                // so the user and the log see the same wording.
                var msg = StripHTML(this.ServerStepData.ServerResponse.NextStep.EnrollmentBlockedMessage);
                this.handlePostEnrollmentUi.SendMessageAsync("Evteto.Hub.Enrollment", new HubApiEnrollment.EnrollmentRequest()
                {
                    Step = HubApiEnrollment.EnrollmentStep.ErrorConsoleMessage,
                    DataField = { new HubApiEnrollment.EnrollmentDataField()
                    {
                        Field = HubApiEnrollment.EnrollmentField.ConsoleMessageField,
                        FieldValue = msg
                    }}
                });

                // The step name becomes the error's location, and no next step is prepared, so the
                // failed Result is this step's only outcome.
                var error = HubErrorResponse.Create(ErrorCode.EnrollmentBlockerFound.GetVal(), msg, stepName);
                logger.LogError("Enrollment Blocked: {Error}", error.ToString());
                return await Task.FromResult(Result.Fail(error));
            }
            catch (System.Exception e)
            {
                return LogErrorInformation(stepName, e);
            }
            finally
            {
                logger.LogInformation("{stepName}: ENDED Executing", stepName);
            }
        }

        /// <summary>
        /// To strip HTML from the server response if any
        /// </summary>
        /// <param name="input">input string</param>
        private string StripHTML(string input)
        {
            // Bold opening tags and self-closing line breaks become newlines before the general
            // tag removal, so the text keeps its line structure. Only these exact spellings are
            // matched, so variants such as <br> or <BR/> are simply removed by the regex below.
            input = input.Replace("<b>", "\n");
            input = input.Replace("<br />", "\n");
            
            // The lazy pattern removes each tag up to its first '>'. For example,
            // "Blocked<b>Reason</b><br />Call IT" becomes "Blocked\nReason\nCall IT". Because '.'
            // does not match a newline, a tag split across lines is left in place.
            return Regex.Replace(input, "<.*?>", string.Empty);
        }

    }
}
