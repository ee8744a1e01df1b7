/*
 * Turns the sensor entries of a desired-resource set into drift output. CalculateDrift selects the
 * SENSORS entries from the auto resources and gives each one an INSTALL action that carries its
 * winning sources. No sensor is ever reported as already in desired state. Both log calls build
 * their projections only when their level is enabled.
 */
using LanvaRen.UEM.DesiredStateManagement.Entity;
using LanvaRen.UEM.DesiredStateManagement.Entity.ConflictResolution;
using LanvaRen.UEM.DesiredStateManagement.Entity.DeviceState;
using EnsureThat;
using FluentResults;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LanvaRen.UEM.DesiredStateManagement.Services.DesiredState
{
    public class SensorDriftCalculator : IDriftCalculator
    {
        private readonly ILogger<SensorDriftCalculator> logger;

        public SensorDriftCalculator(ILogger<SensorDriftCalculator> logger)
        {
            this.logger = logger;
        }

        public Result<DriftOutput> CalculateDrift(DesiredResources desiredResource,
                                                  DeviceStateEntity? deviceState,
                                                  IDictionary<string, string> driftProperties)
        {
            // Throws on a null desiredResource; past this point the method cannot produce a failed
            // result.
            Ensure.That(desiredResource, nameof(desiredResource)).IsNotNull();

            // Null AutoResources is treated as empty, which leads to an Ok output whose action
            // list is empty.
            var resources = desiredResource.AutoResources?.Where(x => x.Type == ResourceType.SENSORS)
                                          .ToArray() ?? Array.Empty<DesiredResource>();

            if (logger.IsEnabled(LogLevel.Debug))
            {
                logger.LogDebug("Entitled Resources with sensor for drift calculation: {@EntitledResources}",
                    resources.Select(r => new { r.Uuid, r.ActionType, r.Version, r.ResourceIdentifier }));
            }

            var resourceActions = new List<ResourceAction>();
            var resourceArray = resources as DesiredResource[] ?? resources.ToArray();

            // Sensors are always reported for installation, so nothing is ever added here.
            var resourcesInDesiredState = new List<ResourceInDesiredState>(); // There is no resources in desired state

            resourceActions.AddRange(resourceArray.Where(res => res.Type == ResourceType.SENSORS)
                .Select(res =>
                {
                    // The winning-source test runs twice: Any decides between the Entitlement
                    // fallback and the real sources, then Where collects them. A null
                    // ActionSources makes Any yield null, which fails the != true check and
                    // selects the fallback. Example: one winning entry whose Source is null counts
                    // as no winner, so the action gets the single Entitlement source.
                    var result = new ResourceAction(string.Format("{0} assigned to device and scheduled for execution.", "Sensor"))
                    {
                        ResourceUuid = res.Uuid,
                        Type = ResourceType.SENSORS,
                        Action = "INSTALL",
                        Properties = res.Properties,
                        Sources = res.ActionSources?.Any(a => a?.Source != null && a.IsWinningSource) != true
                            ? new List<Source> { new Source { Type = "Entitlement" } }
                            : res.ActionSources.Where(a => a?.Source != null && a.IsWinningSource)
                                                   .Select(a => a.Source)
                                                   .ToList(),
                        StatusReason = ActionStatusReason.ResourceAssigned
                    };
                    return result;
                }));

            var driftOutput = new DriftOutput
            {
                ResourceActions = resourceActions,
                ResourcesInDesiredState = resourcesInDesiredState
            };

            // Only the action name, resource id and action id are logged per action, not the
            // properties.
            if (logger.IsEnabled(LogLevel.Information))
            {
                logger.LogInformation("CalculateDrift output for Sensors: {@DriftOutputResourceActions} {@DriftOutputResourceInDesiredState}",
                    driftOutput.ResourceActions.Select(a => new { a.Action, a.ResourceUuid, a.ActionUuid }),
                    driftOutput.ResourcesInDesiredState.Select(r => new { r.ResourceUuid }));
            }

            return FluentResults.Result.Ok(driftOutput);
        }
    }
}
