using System.Threading.Tasks;
using VELVEREN.Win32.Agent.Entity.AgentAuthentication;

namespace VELVEREN.Win32.Unified.AgentAuthentication
{
    public interface IAgentAuthentication
    {
        Task<ValneRiaAuthenticationResult> AuthenticateUserAsync(AuthenticationRequestType requestType, CheckOutAuthenticationMode mode, string username, string password, string userGuid, string userSid, string groupCode, string accessToken, string externalId);
    }
}
