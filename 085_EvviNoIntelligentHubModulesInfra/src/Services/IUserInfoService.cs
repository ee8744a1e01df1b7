using System.Threading.Tasks;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Models;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Services
{
    /// <summary>
    /// Interface for user info service.
    /// </summary>
    public interface IUserInfoService
    {
        /// <summary>
        /// Method to get the UserInfo Object from storage, if exist returns the object
        /// if not exist returns null object.
        /// </summary>
        /// <returns>returns UserInfo object.</returns>
        Task<UserInfo> GetUserInfoAsync();
    }
}
