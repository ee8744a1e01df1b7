using System.Collections.Generic;
using System.Threading.Tasks;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Models;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Services
{
    /// <summary>
    /// Interface for application install service
    /// </summary>
    public interface IApplicationInstallationService
    {
        /// <summary>
        /// Get all install status
        /// </summary>
        /// <returns></returns>
        Task<List<ApplicationInstallationStatus>> GetAll();
    }
}
