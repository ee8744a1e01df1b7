/*
 * Computes the resource actions that reconcile a device's reported state with its entitlements.
 * CalculateDriftAsync first edits the entitlement response in place: it drops future-dated app
 * entries, optionally moves imperative profiles delivered over DDM out of drift calculation, and
 * applies global overrides. It then builds desired resources and publishes the desired resource
 * list. Next it runs one drift calculator per supported resource type and passes the outputs to
 * the drift output processor, which produces actions. driftProperties is shared across these
 * steps, and the DDM filter writes into it before the builder, calculators and processor read it.
 */
using System.Collections.Immutable;
using System.Globalization;
using LanvaRen.UEM.DesiredStateManagement.Entity;
using LanvaRen.UEM.DesiredStateManagement.Entity.DeviceState;
using LanvaRen.UEM.DesiredStateManagement.Entity.Overrides;
using LanvaRen.UEM.DesiredStateManagement.Extensions;
using LanvaRen.UEM.DesiredStateManagement.Result;
using LanvaRen.UEM.DesiredStateManagement.Services.GlobalOverrides;
using LanvaRen.UEM.DesiredStateManagement.Utilities;
using LanvaRen.UEM.SchemaRegistry.V1.DeviceNs;
using EnsureThat;
using Microsoft.Extensions.Logging;

namespace LanvaRen.UEM.DesiredStateManagement.Services.DesiredState
{
    /// <summary>
    /// Provides methods for performing differential calculations related to device state management.
    /// </summary>
    /// <remarks>The DifferentialCalculator class compares device state
    /// information with the desired state and computes the resource actions needed to reconcile them.</remarks>
    internal class DifferentialCalculator(
        IResourceTypeBasedFactory<IDriftCalculator> driftCalculatorFactory,
        IDesiredResourceBuilder desiredResourceBuilder,
        IDriftOutputProcessor driftOutputProcessor,
        IDesiredStateEventPublisher desiredStateEventPublisher,
        IGlobalOverrideProcessor globalOverrideProcessor,
        ILogger<DifferentialCalculator> logger) : IDifferentialCalculator
    {
        /// <summary>
        /// Property key on app entries giving the moment from which the entitlement takes effect.
        /// </summary>
        const string EffectiveDate = "effective_date";
        private readonly IResourceTypeBasedFactory<IDriftCalculator> driftCalculatorFactory = driftCalculatorFactory;
        private readonly ILogger logger = logger;
        private readonly IDesiredResourceBuilder desiredResourceBuilder = desiredResourceBuilder;
        private readonly IDriftOutputProcessor driftOutputProcessor = driftOutputProcessor;
        private readonly IDesiredStateEventPublisher desiredStateEventPublisher = desiredStateEventPublisher;
        private readonly IGlobalOverrideProcessor globalOverrideProcessor = globalOverrideProcessor;
        // Resource types excluded from drift calculation (and derived actions).
        private static readonly List<ResourceType> NonSupportedResourceTypesForDriftCalculation = [
                    ResourceType.DOMAIN_JOIN_CONFIG,
                    ResourceType.COMPLIANCE_POLICY,
                    ResourceType.BASELINE];

        /// <summary>
        /// Calculates the drift between the reported device state and the desired device state and generates a list of resource actions needed to correct the drift.
        /// </summary>
        /// <param name="entitlementResponse">ResponseData received from Entitlement service.</param>
        /// <param name="deviceState">reported DeviceState of the Device.</param>
        /// <param name="reprocessActionTimeInterval">Timeinterval to reprocess the actions in milliseconds.</param>
        /// <returns>List of actions generated as result of differential computation, desiredResourceList and derived resources</returns>
        public async Task<(IEnumerable<ResourceAction>,
            IEnumerable<DesiredResource>)> CalculateDriftAsync(ResourcesResponse entitlementResponse, DeviceStateEntity deviceState, double reprocessActionTimeInterval, List<ResourceType> blockRemoveActionResourceTypes, CancellationToken cancellationToken, bool isOfflineCheckIn = false, bool includeDesiredResourcesList = false, Dictionary<string, string> driftProperties = null)
        {
            EnsureArg.IsNotNull(entitlementResponse, nameof(entitlementResponse));
            EnsureArg.IsNotNull(deviceState, nameof(deviceState));
            EnsureArg.IsNotDefault(deviceState.EnrollmentUserUuid, nameof(deviceState.EnrollmentUserUuid));
            EnsureArg.IsNotDefault(deviceState.TenantUuid, nameof(deviceState.TenantUuid));
            
            //Remove available-for Apps which is effective for future date/time
            entitlementResponse.Resources?.RemoveAll(x => x.Type == ResourceType.APPS && x.Properties.ContainsKey(EffectiveDate) && x.Properties[EffectiveDate] != null && DateTime.Parse(x.Properties[EffectiveDate], CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind) > DateTime.UtcNow);
            // Both lists use the same rule. An APPS entry whose effective_date parses (invariant
            // culture, round-trip kind) to a time after now is removed: "2999-01-01T00:00:00Z" is
            // removed, while a past date, a missing key or a null value is kept. An unparseable
            // date makes DateTime.Parse throw out of this method.
            entitlementResponse.ResourceActions?.RemoveAll(x => x.Type == ResourceType.APPS && x.Properties.ContainsKey(EffectiveDate) && x.Properties[EffectiveDate] != null && DateTime.Parse(x.Properties[EffectiveDate], CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind) > DateTime.UtcNow);

            if (FeatureFlagResolver.IsAppleDeclarativeMdmProfileViaDdmDeliveryFeatureEnabled(driftProperties))
            {
                // The dictionary is created only here so the filter has somewhere to record
                // excluded profile uuids. This same instance is then passed to every later step.
                driftProperties ??= new Dictionary<string, string>();
                FilterMdmProfileToBeDeliveredViaDdmProtocolFromDriftCalculation(entitlementResponse, driftProperties);
            }

            logger.LogDebug("Valid Entitlements resource {@EntitlementResources} and Resource action {@EntitlementResourcesActions}", entitlementResponse.Resources, entitlementResponse.ResourceActions);

            // Overrides are replaced with the processor's combination of the global and
            // device-level overrides, before desired resources are built from them.
            entitlementResponse.Overrides = await globalOverrideProcessor.ProcessGlobalOverridesAsync(deviceState.TenantUuid,
                entitlementResponse.GlobalOverrides, entitlementResponse.Overrides, cancellationToken).ConfigureAwait(false);

            // Build desired resources
            var desiredResourceDetails = await desiredResourceBuilder
                .BuildDesiredResourceAsync(deviceState, entitlementResponse, cancellationToken, driftProperties).ConfigureAwait(false);

            // Publishing happens only when this extension check returns false; otherwise the flow
            // goes straight to drift calculation.
            if (!driftProperties.IsDiagnosticOrPendingActionsCheckin())
            {
                Result.Result publishResult = await desiredStateEventPublisher
                    .PublishAsync(desiredResourceDetails.DesiredResourceListForDRLEvent, deviceState, entitlementResponse.SupportedTypes.ToImmutableHashSet(), cancellationToken,
                        isOfflineCheckin: isOfflineCheckIn).ConfigureAwait(false);

                // Publish failures are logged and not rethrown, so drift calculation continues
                // whether or not publishing succeeded.
                if (publishResult.IsFailure)
                {
                    if (publishResult.ErrorInfo?.Exception != null)
                    {
                        logger.LogError(publishResult.ErrorInfo.Exception,
                        "Exception encountered and being ignored in DifferentialCalculator when trying to publish desired resource list to Kafka.");
                    }
                    else
                    {
                        logger.LogError(
                       "Error with reason {Reason} encountered and being ignored in DifferentialCalculator when trying to publish desired resource list to Kafka.",
                       publishResult.ErrorInfo?.Reason);
                    }
                }

                else
                {
                    logger.LogInformation("Desired Resource List was published successfully to Kafka.");
                }
            }

            // Proceed with drift calculations and action generation
            // OR
            // Proceed only with drift calculations and return resource actions as they exist
            // (Skip Action Generation for offline device check-in to prevent duplicate action creation)
            if ((driftProperties != null && driftProperties.TryGetValue("IsInitialHydrationOfflineCheckin", out string value) && bool.TryParse(value, out bool result) && result) || !isOfflineCheckIn)
            {
                // This branch runs for any online check-in. It also runs for an offline one when
                // IsInitialHydrationOfflineCheckin parses as true: "True" or "true" qualifies,
                // while "yes" fails bool.TryParse and falls to the skip branch.
                var supportedResourceTypesForDriftCalculations =
                    FilterDeclarativeAndNonDriftResourceTypes(entitlementResponse.SupportedTypes, deviceState.Type);

                logger.LogDebug("Supported resource types for drift calculations are : {@DriftSupportedResourceTypes}", supportedResourceTypesForDriftCalculations);

                // Calculate drift
                var driftOutputs = PerformDriftCalculation(desiredResourceDetails.DesiredResourcesForDriftCalculation,
                    deviceState, supportedResourceTypesForDriftCalculations, driftProperties);

                // Process the drift output to produce actions
                var actions = await driftOutputProcessor.ProcessDriftOutputToGenerateActionsAsync(deviceState,
                    driftOutputs, entitlementResponse, desiredResourceDetails.DesiredResourcesForDriftCalculation, reprocessActionTimeInterval, blockRemoveActionResourceTypes, cancellationToken, driftProperties).ConfigureAwait(false);

                logger.LogDebug("Drift resource actions for device : {@ResourceActionsForDevice}", actions);

                // The information-level log projects only the two uuids per action, and the guard
                // avoids building that projection when the level is off.
                if (logger.IsEnabled(LogLevel.Information))
                {
                    logger.LogInformation("Drift resource actions for device : {@ResourceActionsForDevice}", actions.Select(ra => new { ra.ActionUuid, ra.ResourceUuid }));
                }
                // The desired resource list is returned only when the caller asks for it;
                // otherwise the second element is empty.
                return (actions, includeDesiredResourcesList ? desiredResourceDetails.DesiredResourceListForDRLEvent : []);
            }
            else
            {
                // The offline path returns two empty sequences, so callers cannot tell it apart
                // from a check-in that produced no drift.
                logger.LogDebug("Skipping Action Generation since call is made by offline device check-in flow. DeviceUuid: {@DeviceUuid}, UserUuid: {@UserUuid}, TenantUuid: {@TenantUuid}",
                    deviceState.Uuid, deviceState.EnrollmentUserUuid, deviceState.TenantUuid);

                // Early return with empty action list to prevent offline duplicate action generation
                return ([], []);
            }
        }

        /// <summary>
        /// Determines whether the provided MDM profile resource is delivered through the DDM protocol.
        /// </summary>
        private static bool IsMdmProfileDeployedViaDdmProtocol(Resource profile)
        {
            // A null profile or property bag is treated as not delivered via DDM.
            if (profile?.Properties == null)
            {
                return false;
            }

            // Both conditions must hold: management_type equals IMPERATIVE and delivery_method
            // equals DDM, ignoring case. For example, "imperative" with "ddm" gives true, while a
            // missing delivery_method gives false.
            if (profile.Properties.TryGetValue("management_type", out var managementType)
                && string.Equals(managementType, SupportedProfileManagementType.IMPERATIVE.ToString(), StringComparison.OrdinalIgnoreCase)
                && profile.Properties.TryGetValue("delivery_method", out var deliveryMethod))
            {
                return string.Equals(deliveryMethod, ResourceDeliveryMethod.DDM.ToString(), StringComparison.OrdinalIgnoreCase);
            }

            return false;
        }

        private static List<ResourceType> FilterDeclarativeAndNonDriftResourceTypes(
            List<ResourceType> resourceTypes,
            string? deviceType)
        {
            // Null input yields an empty list rather than null, so PerformDriftCalculation's null
            // branch is not reached from here.
            var filtered = new List<ResourceType>();

            if (resourceTypes != null)
            {
                // Device type is matched against the Apple platform list ignoring case.
                bool isApplePlatform = Constants.DeviceType.ApplePlatforms.Contains(deviceType!, StringComparer.OrdinalIgnoreCase);

                foreach (var type in resourceTypes)
                {
                    if (NonSupportedResourceTypesForDriftCalculation.Contains(type))
                    {
                        continue;
                    }

                    // OS update drift is skipped only on Apple platforms; other platforms keep it.
                    if (type == ResourceType.OSUPDATE && isApplePlatform)
                    {
                        continue;
                    }

                    filtered.Add(type);
                }
            }

            return filtered;
        }

        private void FilterMdmProfileToBeDeliveredViaDdmProtocolFromDriftCalculation(ResourcesResponse entitlementResponse,
            Dictionary<string, string> driftProperties)
        {
            if (entitlementResponse?.Resources == null)
            {
                return;
            }

            // ToList materializes the matches first, so removing them from Resources does not
            // modify the collection while it is being enumerated.
            var profilesToBeRemoved = entitlementResponse.Resources
                .Where(resource => resource.Type == ResourceType.PROFILES && IsMdmProfileDeployedViaDdmProtocol(resource))
                .ToList();

            if (profilesToBeRemoved.Count == 0)
            {
                return;
            }

            var profileUuidsOfImperativeProfilesToBeDeliveredViaDDMProtocol = new List<Guid>(profilesToBeRemoved.Count);

            foreach (var profile in profilesToBeRemoved)
            {
                profileUuidsOfImperativeProfilesToBeDeliveredViaDDMProtocol.Add(profile.Uuid);
                // List.Remove drops the first matching instance of each profile from the response,
                // so later steps never see it.
                entitlementResponse.Resources.Remove(profile);
            }

            // The uuids are stored comma-joined, e.g. "a,b", and overwrite any earlier value under
            // this key. Downstream steps read them from driftProperties.
            driftProperties["ProfileUuidsOfImperativeProfilesToBeDeliveredViaDDMProtocol"] = string.Join(",",
                profileUuidsOfImperativeProfilesToBeDeliveredViaDDMProtocol.Select(u => u.ToString()));

            LogExcludedImperativeDdmProfiles(profilesToBeRemoved);
        }

        /// <summary>
        /// Performs drift calculations for this device.
        /// Processes the drift for supported resource types and aggregates the driftOutputs.
        /// </summary>
        /// <param name="entitledResources">List of entitled resources.</param>
        /// <param name="deviceState">DeviceStateEntity of the device.</param>
        /// <param name="supportedTypes">ResourceTypes supported by the device.</param>
        /// <param name="driftProperties">Drift properties containing DDM flag.</param>
        /// <returns>List of DriftOutput</returns>
        private List<DriftOutput> PerformDriftCalculation(DesiredResources entitledResources,
            DeviceStateEntity deviceState, List<ResourceType> supportedTypes, Dictionary<string, string> driftProperties)
        {
            var driftOutputs = new List<DriftOutput>();
            // A null type list is logged as an error and yields no outputs instead of throwing.
            if (supportedTypes == null)
            {
                logger.LogError("Drift calculation failed as supported types is Null");
                return driftOutputs;
            }

            foreach (var supportedType in supportedTypes)
            {
                try
                {
                    // Each type is isolated. A failed result is logged as a warning and an
                    // exception as an error, and the remaining types still run, so the output can
                    // have fewer entries than the supported types.
                    var result = driftCalculatorFactory.GetInstance(supportedType)
                        .CalculateDrift(entitledResources, deviceState, driftProperties);
                    if (result.IsSuccess)
                    {
                        driftOutputs.Add(result.Value);
                    }
                    else
                    {
                        logger.LogWarning("Drift calculation did not succeed for {ResourceType} with {@Errors}",
                            supportedType, result.Errors);
                    }
                }
                catch (System.Exception ex)
                {
                    logger.LogError(ex, "Drift calculation failed for {ResourceType}", supportedType);
                }
            }

            logger.LogDebug("Drift output: {@DriftOutput}", driftOutputs);
            return driftOutputs;
        }

        private void LogExcludedImperativeDdmProfiles(List<Resource> profilesToBeRemoved)
        {
            // The guard avoids serializing the excluded profiles when debug logging is off.
            if (logger.IsEnabled(LogLevel.Debug))
            {
                logger.LogDebug(
                    "Excluded {Count} profile(s) from drift calculation: {@ProfilesToBeRemoved}",
                    profilesToBeRemoved.Count,
                    profilesToBeRemoved);
            }
        }
    }
}
