namespace EvviNo.Hub.Win32Agent.Enrollment.Business.DataFeeder.Abstract
{
    using System.Threading.Tasks;
    using EvviNo.Hub.Win32Agent.Enrollment.Business.Entity;
    using EvviNo.Hub.Win32Agent.Enrollment.Business.Entity.InputEntity;
    using EvviNo.Hub.Win32Agent.Enrollment.Business.Entity.ServerData;

    /// <summary>
    /// Supplies a step's input: from the Hub's screens or, in silent mode, from stored settings.
    /// </summary>
    public interface IHandleEnrollmentInput
    {
        Task<StepInput> GetEnrollmentInputAsync(EnrollmentStep enrollmentStep, ServerStepData serverStepInput);
    }
}
