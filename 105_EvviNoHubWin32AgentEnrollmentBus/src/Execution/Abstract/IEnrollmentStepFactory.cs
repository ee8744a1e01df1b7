namespace EvviNo.Hub.Win32Agent.Enrollment.Business.Execution.Abstract
{
    using EvviNo.Hub.Win32Agent.Enrollment.Business.DataFeeder.Abstract;
    using EvviNo.Hub.Win32Agent.Enrollment.Business.Entity;

    public interface IEnrollmentStepFactory
    {
        IHandleEnrollmentStep GetEnrollmentStepHandler(EnrollmentStep enrollmentStep);

        IHandleStepInput GetEnrollmentStepInputHandler(EnrollmentStep enrollmentStep);
    }
}
