/*
 * Supplies step input for silent enrollment. For each step it asks the step factory for that
 * step's input handler and takes its database-backed path, so no user interface is involved. A
 * step whose handler refuses database input, such as SAML, fails here.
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
    /// Input Handler for Silent Mode Enrollment.
    /// </summary>
    public class SilentEnrollmentInputHandler : IHandleEnrollmentInput
    {
        private readonly IEnrollmentStepFactory enrollmentStepFactory;

        /// <summary>
        /// Initializes a new instance of the <see cref="SilentEnrollmentInputHandler"/> class.
        /// </summary>
        /// <param name="enrollmentStepFactory">
        /// Enrollment Step Factory.
        /// </param>
        public SilentEnrollmentInputHandler(IEnrollmentStepFactory enrollmentStepFactory)
        {
            Enforce.NotNull(enrollmentStepFactory, nameof(enrollmentStepFactory));
            this.enrollmentStepFactory = enrollmentStepFactory;
        }

        /// <inheritdoc/>
        public Task<StepInput> GetEnrollmentInputAsync(EnrollmentStep enrollmentStep, ServerStepData serverStepInput)
        {
            // The handler is looked up on every call rather than cached. The task is returned
            // without awaiting, so exceptions from the factory or the handler reach the caller
            // unchanged.
            return this.enrollmentStepFactory.GetEnrollmentStepInputHandler(enrollmentStep).GetStepInputFromDatabaseAsync(serverStepInput);
        }
    }
}
