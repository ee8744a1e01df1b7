using System.Threading.Tasks;
using EvviNo.Hub.Win32Agent.Common.Rest;

namespace VELVEREN.Win32.Unified.Hmac
{
    public interface IFetchAndSaveHmac
    {
        Task<bool> GetHmacAsync(string username, string password, string ota, HmacRetrievalMethod hmacRetrievalMethod, string location, string sid = default, bool enrolmentInProgress = false, AuthenticationLevel hmacLevel = AuthenticationLevel.OTA);

        Task<bool> GetHmacFromRecoveryTokenInDbAsync(string location, bool enrolmentInProgress = false);

        Task SaveHmacAsync(string hmacToken);

        Task<bool> InitiateHmacAutoRecoveryAsync();

        Task ClearRejectedHmacAsync();
    }
}
