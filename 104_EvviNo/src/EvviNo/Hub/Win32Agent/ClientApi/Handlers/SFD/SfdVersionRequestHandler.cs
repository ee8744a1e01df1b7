/*
 * Answers "RequestSfdVersion" requests with the installed SFD version as a string. It registers
 * its own handler with the client instead of deriving from RequestHandler. OnStartup must run
 * before requests can be served, since that is where the handler is registered and Client is
 * stored.
 */
using VELVEREN.Win32.Utilities;
using Microsoft.Extensions.Logging;
using System;
using System.Threading.Tasks;
using EvviNo.Hub.Sdk.ClientPlatform.Api;
using EvviNo.Hub.Sdk.ClientPlatform.Client;
using EvviNo.Hub.Win32Agent.ClientCommunication.Client;

namespace EvviNo.Hub.Win32Agent.ClientApi.Handlers.SFD
{
    public class SfdVersionRequestHandler : IWin32Agent
    {
        private readonly ILogger<SfdVersionRequestHandler> logger;

        private readonly ISfdUtility sfdUtility;
        public SfdVersionRequestHandler(ILogger<SfdVersionRequestHandler> logger, ISfdUtility sfdUtility)
        {
            this.logger = logger;
            this.sfdUtility = sfdUtility;
        }

        public string Name => "SfdVersionRequestHandler";

        public IClient Client { get; private set; }
        public async Task OnStartup(IClient client)
        {
            Client = client;
            // The request and reply types are both string, and the handler is bound to this exact
            // request name.
            await client.RegisterRequestHandlerAsync<string, string>(this, "RequestSfdVersion", HandleSfdVersionRequestAsync)
                    .ConfigureAwait(false);
        }

        public async Task<(MessageStatus, string)> HandleSfdVersionRequestAsync(string messageId, string requestName, string request)
        {
            try
            {
                var sfdVersion = await sfdUtility.GetInstalledSfdVersionAsync().ConfigureAwait(false);
                logger.LogInformation("Installed SFD Version: {SfdVersion}", sfdVersion.ToString());
                return (MessageStatus.Ok, sfdVersion.ToString());
            }
            catch (Exception ex)
            {
                logger.LogError(ex, nameof(HandleSfdVersionRequestAsync));
            }
            return (MessageStatus.Ok, "0.0.0.0");
        }
    }
}
