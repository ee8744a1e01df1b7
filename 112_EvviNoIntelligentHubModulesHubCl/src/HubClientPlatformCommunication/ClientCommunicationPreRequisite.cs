using System;
using System.Threading;
using System.Threading.Tasks;
using Google.Protobuf;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.HubApi.Common;
using EvviNo.Hub.Sdk.ClientPlatform.Api;
using EvviNo.Hub.Sdk.Validation;
using EvviNo.IntelligentHub.Modules.Infra.Contract.HubClientPlatformCommunication;

namespace EvviNo.IntelligentHub.Modules.HubClientCommunicationPlatform.Logic.HubClientPlatformCommunication
{
    /// <summary>
    /// The client communication pre requisite.
    /// </summary>
    public class ClientCommunicationPreRequisite : IClientCommunicationPreRequisite
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ClientCommunicationPreRequisite"/> class.
        /// </summary>
        /// <param name="logger"> The logger. </param>
        /// <param name="ipcHelperLite"> To send the Ipc messages </param>
        /// <exception cref="ArgumentNullException">
        /// The <paramref name="logger"/> is <c>null</c>.
        /// </exception>
        /// <exception cref="ArgumentNullException">
        /// The <paramref name="ipcHelperLite"/> is <c>null</c>.
        /// </exception>
        public ClientCommunicationPreRequisite(ILogger<ClientCommunicationPreRequisite> logger, IIpcHelperLite ipcHelperLite)
        {
            Validator.ValidateObject(logger, nameof(logger));
            Validator.ValidateObject(ipcHelperLite, nameof(ipcHelperLite));

            this.logger = logger;
            IpcHelperLite = ipcHelperLite;
        }

        /// <summary>
        /// Gets the logger.
        /// </summary>
        private ILogger<ClientCommunicationPreRequisite> logger { get; }

        /// <summary>
        /// To send the Ipc messages
        /// </summary>
        private IIpcHelperLite IpcHelperLite { get; }

        /// <summary>
        /// Requisite asynchronous.
        /// </summary>
        /// <param name="location"> Current location for the client communication </param>
        /// <param name="cancellationToken"> The cancellation token. </param>
        /// <returns> A task. </returns>
        public async Task<bool> RequisiteAsync(string location, CancellationToken cancellationToken)
        {
            // Any failure, including a timeout or cancellation surfaced as an exception, is logged
            // and reported as false, so callers never see an exception from here.
            try
            {
                // A fresh id per call lets each request be told apart; nothing here matches it
                // against the response.
                var id = Guid.NewGuid().ToString();
                var clientSettingsRequest = new ClientSettingsRequest()
                {
                    RequestId = id,
                    IncludeCerts = false,
                    Location = location,
                    ProtocolType = IpcProtocol.NamedPipe
                };

                // The flags are combined with a bitwise OR, so both the ClientSettings and
                // EventTrigger kinds apply to this one request.
                var request = new IpcEntity()
                {
                    IpcTypes = IpcTypes.ClientSettings | IpcTypes.EventTrigger,
                    RequestObject = Convert.ToBase64String(clientSettingsRequest.ToByteArray()),
                };
                var response = await IpcHelperLite.SendIpcMessageAsync<IpcResponse>("TaskSchedulerIpcProcessor", request, cancellationToken);

                // A null response or null payload falls through to false.
                if (response?.Response != null)
                {
                    // Only a payload whose text parses as a boolean and is true counts as met;
                    // "True" and "true" both pass, while "1" or "yes" yield false.
                    return bool.TryParse(response.Response.ToString(), out var value) && value;
                }
            }
            catch (Exception exception)
            {
                logger.LogError(exception, nameof(RequisiteAsync));
            }

            return false;
        }
    }
}
