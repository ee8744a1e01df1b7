namespace VELVEREN.Win32.TaskScheduler.AgentSettingsChanged
{
    using VELVEREN.Win32.TaskScheduler.Dsm;
    using VELVEREN.Win32.Utilities.AgentSettingsTracker;
    using Microsoft.Extensions.Logging;
    using Newtonsoft.Json;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using EvviNo.Hub.Win32Agent.Common.Util;

    /// <summary>
    /// Handler to update the DSM sync schedule changes when it is received.
    /// </summary>
    public class DsmSyncScheduleChangedHandler : IAgentSettingsChangedHandler
    {
        private readonly IDsmScheduler dsmScheduler;
        private readonly ILogger<DsmSyncScheduleChangedHandler> logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="DsmSyncScheduleChangedHandler"/> class.
        /// </summary>
        /// <param name="dsmScheduler">Instance of the <see cref="IDsmScheduler"/>.</param>
        /// <param name="logger">Logger instance.</param>
        public DsmSyncScheduleChangedHandler(IDsmScheduler dsmScheduler, ILogger<DsmSyncScheduleChangedHandler> logger)
        {
            Enforce.NotNull(dsmScheduler, nameof(dsmScheduler));
            this.dsmScheduler = dsmScheduler;
            this.logger = logger;
        }

        /// <inheritdoc/>
        public async Task HandleAsync(IEnumerable<AgentSettingsChangedArgs> agentSettingsChangedArgs)
        {
            this.logger.LogInformation("Dsm sync changed handler started with {args}", JsonConvert.SerializeObject(agentSettingsChangedArgs));
            await this.dsmScheduler.ScheduleAsync().ConfigureAwait(false);
        }
    }
}
