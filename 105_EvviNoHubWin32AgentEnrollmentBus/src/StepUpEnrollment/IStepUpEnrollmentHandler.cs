namespace EvviNo.Hub.Win32Agent.Enrollment.Business.StepUpEnrollment
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;
    using VELVEREN.Win32.Agent.Entity.Ipc;

    public interface IStepUpEnrollmentHandler
    {
        Task<IAsyncDisposable> AcquireExclusiveStepUpScopeAsync(CancellationToken cancellationToken = default);

        Task<StepUpEnrollmentResult> HandleStepUpEnrollmentAsync(StepUpEnrollmentRequest request, CancellationToken cancellationToken = default);

        Task<bool> ExecuteStepUpWithOtaTokenAsync(string otaToken, CancellationToken cancellationToken = default);

        Task<StepUpEnrollmentResult> ReportFailureAsync(StepUpEnrollmentFailureReason reason);
    }
}
