/*
 * Declares the account details entry points: a forced refresh, and a fetch returning a message
 * status with the data.
 */
using System.Threading.Tasks;
using EvviNo.Hub.HubApi;
using EvviNo.Hub.Sdk.ClientPlatform.Api;

namespace EvviNo.Hub.Win32Agent.AccountDetails
{
    public interface IAccountDetailsHelper
    {
        Task ForceRefreshAccountDetailsAsync();

        Task<(MessageStatus Status, AccountDetailData Data)> FetchAccountDetailsAsync(
            string messageId);
    }
}
