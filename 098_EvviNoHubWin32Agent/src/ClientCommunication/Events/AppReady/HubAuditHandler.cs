/*
 * Receives Hub audit messages and logs each one at debug level in its own HubAudits log-file
 * scope. Before logging, it stamps the audit with a generated event id and the active user's UUID.
 * A message whose content cannot be read as a HubAudit is noted in the log and dropped.
 */
using EvviNo.Hub.HubApi.Apps;
using EvviNo.Hub.Win32Agent.Business.Extensions;
using EvviNo.Hub.Win32Agent.Business.HubHandlers;
using EvviNo.Hub.Sdk.ClientPlatform.Api;
using Core.Business;
using System;
using System.Globalization;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.Logging;

namespace EvviNo.Hub.Win32Agent.ClientCommunication.Events.AppReady
{
    /// <summary>
    /// Handles the Agent Audit event from Hub
    /// </summary>
    public class HubAuditHandler : IHubMessageHandler
    {
        private readonly IUserMapBusiness userBusiness;
        private readonly ILogger<HubAuditHandler> logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="HubAuditHandler"/> class.
        /// </summary>
        /// <param name="userBusiness">User Business object</param>
        /// <param name="logger">Logger interface</param>
        public HubAuditHandler(
            IUserMapBusiness userBusiness,
            ILogger<HubAuditHandler> logger)
        {
            this.userBusiness = userBusiness;
            this.logger = logger;
        }

        /// <summary>
        /// Handles the incoming Hub message
        /// </summary>
        /// <param name="hubMessage">Incoming Hub Message</param>
        public async Task HandleMessageAsync(HubMessage hubMessage)
        {
            if (hubMessage.TryGetContent<HubAudit>(out var auditData))
            {
                this.logger.LogDebug("Received Hub Audit event");
                // The id is built when the message arrives, so it reflects the agent's receive
                // time, not when the Hub raised the event.
                auditData.EventId = this.GetEventId(auditData.EventSource);
                auditData.UserUuid = await this.userBusiness.GetActiveUserUuidAsync().ConfigureAwait(false);

                // Only the audit entry is written inside this scope, which is disposed right after
                // that single line.
                using (this.logger.BeginLogFileScope("HubAudits"))
                {
                    this.logger.LogDebug($"{auditData}");
                }
            }
            else
            {
                this.logger.LogDebug("Unable to extract hub audit data.");
            }
        }

        /// <summary>
        /// Joins the event source name, an underscore and the current UTC time in yyyyMMddTHHmmssZ
        /// form. Two audits from the same source within the same second get the same id.
        /// </summary>
        private string GetEventId(EventSource eventSource)
        {
            return eventSource.ToString() + "_" + DateTimeOffset.UtcNow.ToString("yyyyMMddTHHmmssZ", CultureInfo.InvariantCulture);
        }
    }
}
