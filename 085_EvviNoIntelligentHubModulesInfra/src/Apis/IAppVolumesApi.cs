using System.Threading.Tasks;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Apis
{
    /// <summary>
    /// Asks the local app delivery agent whether it is there.
    /// </summary>
    public interface IAppVolumesApi
    {
        /// <summary>
        /// True when the agent answers with success; false on any failure.
        /// </summary>
        Task<bool> CheckAppVolumesAvailabilityAsync();
    }
}
