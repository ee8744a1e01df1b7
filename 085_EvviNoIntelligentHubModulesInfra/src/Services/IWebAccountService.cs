using System.Threading.Tasks;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Services
{
    /// <summary>
    /// Interface for sso logout.
    /// </summary>
    public interface IWebAccountService
    {
        /// <summary>
        /// Method to remove WebAccount and TokenBroker Account from the device if exist.
        /// </summary>
        /// <returns></returns>
        Task RemoveWebAccountAsync();
    }
}
