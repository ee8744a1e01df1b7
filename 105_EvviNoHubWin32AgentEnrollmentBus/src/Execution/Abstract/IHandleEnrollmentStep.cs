namespace EvviNo.Hub.Win32Agent.Enrollment.Business.Execution.Abstract
{
    using System.Threading.Tasks;
    using EvviNo.Hub.Win32Agent.Common.FuncResult;
    using EvviNo.Hub.Win32Agent.Enrollment.Business.DataFeeder.Abstract;
    using EvviNo.Hub.Win32Agent.Enrollment.Business.Entity.ServerData;

    /// <summary>
    /// One enrollment step: runs, then names the handler of the step that follows.
    /// </summary>
    public interface IHandleEnrollmentStep
    {
        EnrollmentContext EnrollmentContext { get; set; }

        IHandleEnrollmentInput EnrollmentInputHandler { get; set; }

        bool IsLastStep { get; set; }

        IHandleEnrollmentStep NextStepHandler { get; set; }

        ServerStepData ServerStepData { get; set; }

        Task<Result> Execute();

        void PublishStepStatus(Result result);
    }
}
