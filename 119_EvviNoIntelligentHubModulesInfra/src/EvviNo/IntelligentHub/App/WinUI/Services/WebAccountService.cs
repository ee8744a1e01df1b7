using Microsoft.Extensions.Logging;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;
using Windows.Security.Authentication.Web.Provider;

namespace EvviNo.IntelligentHub.App.WinUI.Services
{
    /// <summary>
    /// Removes the web accounts that the app added to the Windows token broker for single sign-on,
    /// when an account is removed at logout.
    /// </summary>
    public class WebAccountService : IWebAccountService
    {
        private readonly ILogger<WebAccountService> logger;

        public WebAccountService(ILogger<WebAccountService> logger)
        {
            this.logger = logger;
        }

        /// <summary>
        /// Deletes every web account this app provides. A device without the token broker, or a
        /// failed delete, is only logged, so the caller's logout still clears its tokens.
        /// </summary>
        public async Task RemoveWebAccountAsync()
        {
            try
            {
                var webAccounts = await WebAccountManager.FindAllProviderWebAccountsAsync();
                foreach (var webAccount in webAccounts)
                {
                    await WebAccountManager.DeleteWebAccountAsync(webAccount);
                    logger.LogInformation("Web account removed.");
                }
            }
            catch (Exception exception)
            {
                logger.LogError(exception, nameof(RemoveWebAccountAsync));
            }
        }
    }
}
