using System.Threading.Tasks;

namespace VELVEREN.Win32.Utilities.RegistrationStatus
{
    public interface IHandleRegistrationStatus
    {
        /// <summary>
        /// Read Local DB to check if agent was initialized or not
        /// </summary>
        /// <returns>bool</returns>
        Task<bool> IsAgentInitializedAsync();
      
        /// <summary>
        /// Set Agent Initialization flag to DB.
        /// </summary>
        Task SetAgentInitializedAsync(bool initialized);
        
        Task<bool> IsStagingUserAsync();
    }
}
