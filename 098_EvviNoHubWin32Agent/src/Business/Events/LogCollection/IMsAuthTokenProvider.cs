using System.Threading.Tasks;

namespace EvviNo.Hub.Win32Agent.Business.Events.LogCollection
{
    public interface IMsAuthTokenProvider
    {
        bool IsAuthenticated { get; }

        string AccessToken { get; }

        Task<bool> AcquireTokenAsync();

        Task<bool> AcquireTokenSilentlyAsync();

        Task<bool> RefreshTokenAsync();

        Task ClearAuthenticationAsync();
    }
}
