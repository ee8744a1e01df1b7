using System.Threading.Tasks;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Services
{
    /// <summary>
    /// Interface for account detail service
    /// </summary>
    public interface IAccountDetailService
    {
        /// <summary>
        /// Method to update the Account Detail data based on the failure or success response from server.
        /// </summary>
        /// <returns></returns>
        Task GetAccountDetailsData();
    }
}
