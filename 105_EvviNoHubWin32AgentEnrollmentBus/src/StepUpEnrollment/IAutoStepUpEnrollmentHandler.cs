namespace EvviNo.Hub.Win32Agent.Enrollment.Business.StepUpEnrollment
{
    using System.Threading;
    using System.Threading.Tasks;

    public interface IAutoStepUpEnrollmentHandler
    {
        Task<bool> TriggerAutoStepUpAsync(CancellationToken cancellationToken = default);
    }
}
