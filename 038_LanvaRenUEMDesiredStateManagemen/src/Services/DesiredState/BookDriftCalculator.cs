/*
 * Reports book drift as an empty success: each call logs one debug message and returns a
 * DriftOutput whose action and desired-state lists are new and empty, without reading the
 * arguments.
 */
using FluentResults;
using Microsoft.Extensions.Logging;
using System.Collections.Generic;
using LanvaRen.UEM.DesiredStateManagement.Entity;
using LanvaRen.UEM.DesiredStateManagement.Entity.DeviceState;

namespace LanvaRen.UEM.DesiredStateManagement.Services.DesiredState
{
    public class BookDriftCalculator : IDriftCalculator
    {
        private readonly ILogger<BookDriftCalculator> logger;
        public BookDriftCalculator(ILogger<BookDriftCalculator> logger)
        {
            this.logger = logger;
        }
        public Result<DriftOutput> CalculateDrift(DesiredResources desiredResource,
            DeviceStateEntity deviceState,
            IDictionary<string, string> driftProperties)
        {
            // Both lists are assigned so the returned output carries empty, non-null collections.
            var driftOutput = new DriftOutput();
            driftOutput.ResourceActions = new List<ResourceAction>();
            driftOutput.ResourcesInDesiredState = new List<ResourceInDesiredState>();
            logger.LogDebug("CalculateDrift Book empty drift output. ");
            return FluentResults.Result.Ok(driftOutput);
        }
    }
}
