using System.Threading.Tasks;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Services
{
    /// <summary>
    /// The result feeds the IsAppVolumesEnabled setting.
    /// </summary>
    public interface IAppVolumesService
    {
        /// <summary>
        /// Returns boolean based on if AppVolumes is Enabled or not.
        /// </summary>
        /// <returns></returns>
        Task<bool> CheckAppVolumesEnabledAsync();
    }
}
