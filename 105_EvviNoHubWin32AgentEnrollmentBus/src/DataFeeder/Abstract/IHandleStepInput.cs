namespace EvviNo.Hub.Win32Agent.Enrollment.Business.DataFeeder.Abstract
{
    using System.Threading.Tasks;
    using EvviNo.Hub.Win32Agent.Enrollment.Business.Entity.InputEntity;
    using EvviNo.Hub.Win32Agent.Enrollment.Business.Entity.ServerData;

    /// <summary>
    /// Gathers the input of one enrollment step.
    /// </summary>
    public interface IHandleStepInput
    {
        Task<StepInput> GetStepInputFromDatabaseAsync(ServerStepData serverStepData);

        Task<StepInput> GetStepInputFromUserInterfaceAsync(ServerStepData serverStepData);
    }
}
