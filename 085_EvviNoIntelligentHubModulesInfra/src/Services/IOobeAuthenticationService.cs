using System;
using System.Threading.Tasks;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Services
{
    /// <summary>
    /// Interface for retrieving oobe arguments from another instance of Hub
    /// </summary>
    public interface IOobeAuthenticationService : IDisposable
    {
        /// <summary>
        /// check the launch url to see if there is an attempt to perform OOBE authentication then pass the tokens to Employee instance
        /// </summary>
        /// <param name="launchUri"></param>
        /// <returns></returns>
        Task<bool> VerifyAndStartOobeAuthenticationAsync(Uri launchUri);
    }
}
