/*
 * Answers account detail data requests arriving through the client request pipeline by logging the
 * request and handing the whole job to the injected account details helper. The helper produces
 * both the message status and the data, so this class adds no error handling or shaping of its
 * own.
 */
using Microsoft.Extensions.Logging;
using System.Threading.Tasks;
using EvviNo.Hub.HubApi;
using EvviNo.Hub.Sdk.ClientPlatform.Api;
using EvviNo.Hub.Sdk.ClientPlatform.Client;
using EvviNo.Hub.Win32Agent.AccountDetails;
using EvviNo.Hub.Win32Agent.ClientCommunication.Client;
using EvviNo.Hub.Win32Agent.Common.Util;

namespace EvviNo.Hub.Win32Agent.ClientApi.Handlers
{
    public class AccountDetailDataHandler : RequestHandler<AccountDetailData>, IWin32Agent
    {
        private readonly IAccountDetailsHelper accountDetailsHelper;
        private readonly ILogger<AccountDetailDataHandler> logger;

        public AccountDetailDataHandler(IAccountDetailsHelper accountDetailsHelper, ILogger<AccountDetailDataHandler> logger)
        {
            // Both dependencies are checked at construction, so a missing registration fails when
            // the handler is built rather than on the first request.
            Enforce.NotNull(accountDetailsHelper, nameof(accountDetailsHelper));
            Enforce.NotNull(logger, nameof(logger));

            this.accountDetailsHelper = accountDetailsHelper;
            this.logger = logger;
        }

        public override async Task<(MessageStatus, AccountDetailData)> HandlerAsync(string messageId)
        {
            logger.LogInformation("Received Account Details Data Request, Id: {MessageId}", messageId);
            // Exceptions from the helper are not caught here and propagate to the caller of
            // HandlerAsync.
            return await accountDetailsHelper.FetchAccountDetailsAsync(messageId);
        }
    }
}
