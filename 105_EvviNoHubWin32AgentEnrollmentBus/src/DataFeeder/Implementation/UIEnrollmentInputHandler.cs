/*
 * Supplies step input for UI-mode enrollment. It asks the step factory for the step's input
 * handler and calls its user-interface path, which sends a request to the enrollment UI and builds
 * the input from the reply. It differs from the silent handler only in which handler method it
 * calls.
 */
namespace EvviNo.Hub.Win32Agent.Enrollment.Business.DataFeeder.Implementation
{
    using System.Threading.Tasks;
    using EvviNo.Hub.Win32Agent.Common.Util;
    using EvviNo.Hub.Win32Agent.Enrollment.Business.DataFeeder.Abstract;
    using EvviNo.Hub.Win32Agent.Enrollment.Business.Entity;
    using EvviNo.Hub.Win32Agent.Enrollment.Business.Entity.InputEntity;
    using EvviNo.Hub.Win32Agent.Enrollment.Business.Entity.ServerData;
    using EvviNo.Hub.Win32Agent.Enrollment.Business.Execution.Abstract;

    /// <summary>
    /// Input Handler for UI Mode Enrollment.
    /// </summary>
    public class UIEnrollmentInputHandler : IHandleEnrollmentInput
    {
        private readonly IEnrollmentStepFactory enrollmentStepFactory;

        /// <summary>
        /// Initializes a new instance of the <see cref="UIEnrollmentInputHandler"/> class.
        /// </summary>
        /// <param name="enrollmentStepFactory">Enrollment Step Factory.</param>
        public UIEnrollmentInputHandler(IEnrollmentStepFactory enrollmentStepFactory)
        {
            Enforce.NotNull(enrollmentStepFactory, nameof(enrollmentStepFactory));
            this.enrollmentStepFactory = enrollmentStepFactory;
        }

        /// <inheritdoc/>
        public Task<StepInput> GetEnrollmentInputAsync(EnrollmentStep enrollmentStep, ServerStepData serverStepInput)
        {
            // The handler is looked up per call and the task is returned unawaited, so failures
            // from the handler, including its own null checks, reach the caller.
            return this.enrollmentStepFactory.GetEnrollmentStepInputHandler(enrollmentStep).GetStepInputFromUserInterfaceAsync(serverStepInput);
        }
    }
}
