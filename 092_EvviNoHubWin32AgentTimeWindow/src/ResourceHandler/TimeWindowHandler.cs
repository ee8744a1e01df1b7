using LanvaRen.UEM.TimeWindow.Services;

using Microsoft.Extensions.Logging;

using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using EvviNo.Hub.Win32Agent.Common.Util;
using EvviNo.Hub.Win32Agent.TimeWindow.Providers;

namespace EvviNo.Hub.Win32Agent.TimeWindow.ResourceHandler
{
    /// <summary>
    /// Handler defines set of operations for genaral time window use-cases.
    /// </summary>
    public class TimeWindowHandler : ITimeWindowHandler
    {
        private readonly ITimeWindowPayloadProvider timeWindowProvider;
        private readonly ITimeWindowService timeWindowService;
        private readonly ILogger<TimeWindowHandler> logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="TimeWindowHandler"/> class.
        /// </summary>
        /// <param name="timeWindowProvider">The time window payload provider.</param>
        /// <param name="timeWindowService">The time window service.</param>
        /// <param name="logger">The logger.</param>
        public TimeWindowHandler(
            ITimeWindowPayloadProvider timeWindowProvider,
            ITimeWindowService timeWindowService,
            ILogger<TimeWindowHandler> logger)
        {
            this.timeWindowProvider = timeWindowProvider;
            this.timeWindowService = timeWindowService;
            this.logger = logger;
        }

        /// <summary>
        /// Creates or updates time window by collecting payload from time window provider.
        /// </summary>
        /// <param name="resourceUuids">The unique identifiers.</param>
        /// <returns>task</returns>
        public async Task UpdateTimeWindowAsync(ICollection<Guid> resourceUuids)
        {
            // The null check happens before anything is fetched, so nothing is saved for a null
            // collection.
            Enforce.NotNull(resourceUuids, nameof(resourceUuids));

            // A failed fetch throws from the provider, so SaveAsync is never reached and the
            // windows already stored are left as they were.
            var timeWindows = await this.timeWindowProvider.GetTimeWindowsAsync(resourceUuids);
            this.logger.LogDebug("Time windows to be saved {@TimeWindows}", timeWindows);

            // Whatever the server returned is saved as one batch, including an empty collection.
            await this.timeWindowService.SaveAsync(timeWindows);
        }

        /// <summary>
        /// Deletes time windows.
        /// </summary>
        /// <param name="resourceUuids">The resource uuids.</param>
        /// <returns>task</returns>
        public async Task DeleteTimeWindowAsync(ICollection<Guid> resourceUuids)
        {
            Enforce.NotNull(resourceUuids, nameof(resourceUuids));

            // Deletion is done locally only; the server is not contacted.
            this.logger.LogDebug("Time windows to be deleted {@ResourceUuids}", resourceUuids);
            await this.timeWindowService.DeleteAsync(resourceUuids);
        }
    }
}
