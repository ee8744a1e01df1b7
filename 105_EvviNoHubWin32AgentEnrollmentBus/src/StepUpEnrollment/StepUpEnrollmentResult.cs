/*
 * Holds the outcome of a Step-Up enrollment attempt as a success flag plus a failure reason. The
 * private constructor and private setters mean instances come only from Succeeded or Failed and
 * cannot change afterwards.
 */
namespace EvviNo.Hub.Win32Agent.Enrollment.Business.StepUpEnrollment
{
    /// <summary>
    /// Outcome of a Step-Up enrollment attempt.
    /// </summary>
    public class StepUpEnrollmentResult
    {
        private StepUpEnrollmentResult()
        {
        }

        public bool Success { get; private set; }

        /// <summary>
        /// Succeeded never sets this, so on success it holds the enum's default value.
        /// </summary>
        public StepUpEnrollmentFailureReason FailureReason { get; private set; }

        public static StepUpEnrollmentResult Succeeded()
        {
            return new StepUpEnrollmentResult { Success = true };
        }

        public static StepUpEnrollmentResult Failed(StepUpEnrollmentFailureReason reason)
        {
            return new StepUpEnrollmentResult { Success = false, FailureReason = reason };
        }
    }
}
