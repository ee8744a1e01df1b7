/*
 * Turns a device's raw entitlements, grouped by resource type, into EntitlementResource records
 * whose properties are string maps, and wraps them in an EntitlementResponse with optional
 * diagnostic data. GetEntitlementsAsync and GetEntitlementDiagnosticAsync both go through
 * GetEntitlementInformationAsync. That method validates the device state, builds a
 * DeviceEntitlementsRequest and asks the derived class's abstract methods for the raw
 * entitlements. Each type's list is filtered by a filter from the injected factory, then handed to
 * the converter that the ResourceResolver table maps to that type; every converter shares one
 * target resolver made for the request. Every converter except the compliance-policy one turns
 * per-entitlement NotImplementedException and NotSupportedException failures into error strings,
 * which are logged rather than returned. Types with no converter, or with no converted resources,
 * are left out of the response.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using LanvaRen.UEM.DesiredStateManagement.Entity;
using LanvaRen.UEM.DesiredStateManagement.Entity.DeviceState;
using LanvaRen.UEM.DesiredStateManagement.Entity.Entitlements;

using LanvaRen.UEM.DesiredStateManagement.Entity.StandardSchema.DesiredStateInformation;
using EnsureThat;

using Microsoft.Extensions.Logging;

namespace LanvaRen.UEM.DesiredStateManagement.Services.Entitlements
{
    /// <summary>
    /// Implements Entitlement Service Base
    /// </summary>
    public abstract class EntitlementServiceBase : IEntitlementService
    {
        /// <summary>
        /// Used as the prefix of most converter error strings and as the template value logged when
        /// a type has no converter. Error strings only reach the logger, never the response.
        /// </summary>
        private const string RESOURCETYPENOTSUPPORTED = "Resource Type is not supported by the resolver";
        /// <summary>
        /// Produces one ITargetResolver per request in GetEntitlementInformationAsync, and that
        /// single resolver is passed to every converter during the call.
        /// </summary>
        private readonly ITargetResolverFactory targetResolverFactory;
        /// <summary>
        /// Receives the joined converter errors and the unsupported-type messages from
        /// GetEntitlementInformationAsync.
        /// </summary>
        private readonly ILogger logger;
        /// <summary>
        /// Supplies a filter for each resource type, applied to the raw entitlements before
        /// conversion, so filtered-out entitlements never reach a converter.
        /// </summary>
        private readonly IEntitledResourceFilterFactory entitledResourceFilterFactory;

        /// <summary>
        /// Derived classes pass in the three collaborators; they are kept for the instance's
        /// lifetime and used only by GetEntitlementInformationAsync.
        /// </summary>
        protected EntitlementServiceBase(
            ITargetResolverFactory targetResolverFactory,
            ILogger logger,
            IEntitledResourceFilterFactory entitledResourceFilterFactory)
        {
            this.targetResolverFactory = targetResolverFactory;
            this.logger = logger;
            this.entitledResourceFilterFactory = entitledResourceFilterFactory;
        }

        /// <summary>
        /// Dispatch table from resource type to converter; any type not listed here is logged as
        /// unsupported and dropped. The expression-bodied property builds a fresh dictionary on
        /// every read, but the entries are static method groups, so every read yields the same
        /// mapping. Adding a new resource type means writing a converter with this signature and
        /// adding one entry here; keys are assigned with indexer syntax, so a repeated key would
        /// silently keep the last converter.
        /// </summary>
        private static IReadOnlyDictionary<ResourceType, Func<IEnumerable<Entitlement>, ITargetResolver, EntitlementTargetResult>> ResourceResolver => new Dictionary
            <ResourceType, Func<IEnumerable<Entitlement>, ITargetResolver, EntitlementTargetResult>>()
            {
                [ResourceType.APPS] = GetApplicationEntitlements,
                [ResourceType.BOOKS] = GetBookEntitlements,
                [ResourceType.TIME_WINDOW] = GetTimeWindowEntitlements,
                [ResourceType.WORKFLOWS] = GetWorkflowEntitlements,
                [ResourceType.PROFILES] = GetProfileEntitlements,
                [ResourceType.PROVISIONING_PRODUCT] = GetProductEntitlements,
                [ResourceType.UPDATE_POLICY] = GetUpdatePolicyEntitlements,
                [ResourceType.ASSET] = GetAssetEntitlements,
                [ResourceType.DOMAIN_JOIN_CONFIG] = GetDomainJoinEntitlements,
                [ResourceType.COMPLIANCE_POLICY] = GetCompliancePolicyEntitlements,
                [ResourceType.TARGETED_SYSTEM_UPDATE] = GetTargetedSystemUpdateEntitlements,
                [ResourceType.BASELINE] = GetBaselineEntitlements,
                [ResourceType.OSUPDATE] = GetOsUpdateEntitlements
            };

        /// <summary>
        /// Gets Entitlements including diagnostic data if it is available
        /// </summary>
        /// <param name="deviceState">Device State</param>
        /// <param name="resourceTypes">Resourcetypes</param>
        /// <param name="diagnosticContext">DiagnosticContext</param>
        /// <param name="cancellationToken">CancellationToken</param>
        /// <param name="isOfflineCheckin">Specifies if offline sync option.</param>
        /// <returns>EntitlementsDiagnosticResponse</returns>
        public async Task<DiagnosticResponse> GetEntitlementDiagnosticAsync(DeviceStateEntity deviceState, IEnumerable<ResourceType> resourceTypes,
            DiagnosticRequest diagnosticContext, CancellationToken cancellationToken, bool isOfflineCheckin = false)
        {
            // The caller's context is passed straight through, so a null diagnosticContext takes
            // the plain path and returns a DiagnosticResponse whose EsDiagnostic is null.
            return await GetEntitlementInformationAsync(deviceState, resourceTypes, diagnosticContext, cancellationToken, isOfflineCheckin).ConfigureAwait(false);
        }

        /// <summary>
        /// Gets Entitlements
        /// </summary>
        /// <param name="deviceState">Device State</param>
        /// <param name="resourceTypes">Resourcetypes</param>
        /// <param name="cancellationToken">CancellationToken</param>
        /// <param name="isOfflineCheckin">Specifies if offline sync option.</param>
        /// <returns>EntitlementsDiagnosticResponse</returns>
        public async Task<EntitlementResponse> GetEntitlementsAsync(DeviceStateEntity deviceState, IEnumerable<ResourceType> resourceTypes,
           CancellationToken cancellationToken, bool isOfflineCheckin = false)
        {
            // The null diagnostic context selects GetDeviceEntitlementsAsync inside the shared
            // method; the diagnostic wrapper is then discarded and only its EntitlementResponse is
            // returned.
            var diagnosticResponse = await GetEntitlementInformationAsync(deviceState, resourceTypes, null, cancellationToken, isOfflineCheckin).ConfigureAwait(false);
            return diagnosticResponse.EntitlementResponse;
        }

        /// <summary>
        /// Gets the Device Entitlements
        /// </summary>
        /// <param name="request">DeviceEntitlements Request</param>
        /// <param name="resourceTypes">ResourceTypes</param>
        /// <param name="cancellationToken">Cancellation Token</param>
        /// <param name="isOfflineCheckin">Specifies if offline sync option.</param>
        /// <returns>Entitlements Response</returns>
        public abstract Task<EntitlementResourcesResponse> GetDeviceEntitlementsAsync(DeviceEntitlementsRequest request,
            IEnumerable<ResourceType> resourceTypes, CancellationToken cancellationToken, bool isOfflineCheckin = false);

        /// <summary>
        /// Derived classes return the raw entitlements together with diagnostic data.
        /// GetEntitlementInformationAsync converts the ResourcesResponse exactly as on the plain
        /// path and copies EsDiagnostic unchanged into the result.
        /// </summary>
        public abstract Task<EntitlementDiagnosticResponse> GetDeviceEntitlementsDiagnosticAsync(DeviceEntitlementsRequest request,
            IEnumerable<ResourceType> resourceTypes, DiagnosticRequest diagnosticContext, CancellationToken cancellationToken, bool isOfflineCheckin = false);

        /// <summary>
        /// Builds each app resource in three stages: a fixed property set, then optional properties
        /// that are added only when set, then merged entitlement metadata. Only
        /// NotImplementedException and NotSupportedException are caught, per entitlement, so one
        /// failing app does not drop the others. Any other exception, such as a failed cast, leaves
        /// the method.
        /// </summary>
        private static EntitlementTargetResult GetApplicationEntitlements(IEnumerable<Entitlement> entitlements, ITargetResolver targetResolver)
        {
            // Accumulates converted resources and error strings. The caller keeps the resources
            // only if at least one was produced, and sends the errors only to the log.
            var targetEntitlements = new EntitlementTargetResult();

            foreach (var entitlement in entitlements)
            {
                try
                {
                    // The direct cast requires every entitlement listed under APPS to be an
                    // ApplicationEntitlement.
                    var applicationEntitlement = (ApplicationEntitlement)entitlement;
                    // A null PushMode falls back to AUTO, so DEPLOYMENT_MODE reads "AUTO". A null
                    // InstallContext yields "DEVICE". The workflow-deleted flag is "True" only
                    // when AssignmentType equals WorkflowDeleted. Optional values such as
                    // EffectiveDate or AppDeploymentVersionUuid are stored as null when unset
                    // rather than omitted. These keys are set with indexer syntax, so the later
                    // Add calls must use keys that are absent from this list, or Dictionary.Add
                    // throws ArgumentException.
                    var entitlementResource = new EntitlementResource()
                    {
                        ResourceUuid = applicationEntitlement.ResourceUuid,
                        AssignmentStatus = applicationEntitlement.AssignmentStatus,
                        Properties = new Dictionary<string, string>
                        {
                            // Mandatory Properties
                            [EntitlementResourceDictionaryKeys.DEPLOYMENT_MODE] = ((DeploymentMode)applicationEntitlement.PushMode.GetValueOrDefault((int)DeploymentMode.AUTO)).ToString(),
                            [EntitlementResourceDictionaryKeys.DISPLAY_NAME] = applicationEntitlement.ResourceName,
                            [EntitlementResourceDictionaryKeys.ORGANIZATION_GROUP_UUID] = applicationEntitlement.RootOrganizationGroupUuid.ToString(),
                            [EntitlementResourceDictionaryKeys.PACKAGE_IDENTIFIER] = applicationEntitlement.PackageId,
                            [EntitlementResourceDictionaryKeys.TARGET] =
                                targetResolver.ResolveTargetForResource(applicationEntitlement, ResourceType.APPS),
                            [EntitlementResourceDictionaryKeys.CONTEXT] = applicationEntitlement.InstallContext.HasValue
                                ? ((ContextType)applicationEntitlement.InstallContext.Value).ToString()
                                : ContextType.DEVICE.ToString(),
                            [EntitlementResourceDictionaryKeys.VERSION] =
                                VersionHelper.GetVersionInStandardFormat(applicationEntitlement.Version, ResourceType.APPS),
                            [EntitlementResourceDictionaryKeys.VERSION_IDENTIFIER] = applicationEntitlement.BuildVersion,
                            [EntitlementResourceDictionaryKeys.APPLICATION_SOURCE_TYPE] = applicationEntitlement.ApplicationSourceType,
                            [EntitlementResourceDictionaryKeys.IS_WORKFLOW_DELETED] = (applicationEntitlement.AssignmentType == AppsAssignmentType.WorkflowDeleted).ToString(),

                            // Optional Properties
                            [EntitlementResourceDictionaryKeys.EFFECTIVE_DATE] = applicationEntitlement.EffectiveDate?.ToStandardUtcTimeString(),
                            [EntitlementResourceDictionaryKeys.APP_DEPLOYMENT_VERSION_UUID] = applicationEntitlement.AppDeploymentVersionUuid?.ToString(),
                            [EntitlementResourceDictionaryKeys.KEEP_APP_UPDATED_AUTOMATICALLY] = applicationEntitlement.KeepAppUpdatedAutomatically.ToString(),

                            //resource_management, backup, and uninstall on unenroll settings:
                            [EntitlementResourceDictionaryKeys.IS_RESOURCE_MANAGEMENT_ALLOWED] = applicationEntitlement.IsResourceManagementAllowed.ToString(),
                            [EntitlementResourceDictionaryKeys.IS_BACKUP_PREVENTED] = applicationEntitlement.IsApplicationBackupPrevented.ToString(),
                            [EntitlementResourceDictionaryKeys.IS_REMOVED_ON_UNENROLL] = applicationEntitlement.IsApplicationRemovedOnUnenroll.ToString()
                        }
                    };

                    // Add optional properties
                    AddApplicationOptionalProperties(entitlementResource, applicationEntitlement);

                    // Append entitlement metadata to resource properties
                    entitlementResource.Properties = EntitlementResourcePropertiesMerge.MergeEntitlementMetadataIntoProperties(
                        entitlementResource.Properties, applicationEntitlement.EntitlementMetadata);

                    // Reached only when every step above succeeded, so a resource is never added
                    // half-built.
                    targetEntitlements.EntitlementResources.Add(entitlementResource);
                }
                catch (System.Exception ex) when (ex is NotImplementedException || ex is NotSupportedException)
                {
                    // The error keeps the entitlement's Target and ResourceUuid along with the
                    // full exception text, and the loop moves on to the next entitlement.
                    targetEntitlements.Errors.Add(
                        $"{RESOURCETYPENOTSUPPORTED}, target - {entitlement.Target}, ResourceUuid - {entitlement.ResourceUuid}, Exception - {ex}");
                }
            }

            return targetEntitlements;
        }

        /// <summary>
        /// Books carry no resolved TARGET and no AssignmentStatus. DEPLOYMENT_MODE takes the raw
        /// AssignmentType string instead of a DeploymentMode name, and the version is normalised
        /// through VersionHelper for BOOKS, as it is for apps.
        /// </summary>
        private static EntitlementTargetResult GetBookEntitlements(IEnumerable<Entitlement> entitlements, ITargetResolver targetResolver)
        {
            var targetEntitlements = new EntitlementTargetResult();

            foreach (var entitlement in entitlements)
            {
                try
                {
                    // Every entitlement under BOOKS must be a BookEntitlement; an invalid cast is
                    // not among the caught exceptions.
                    var bookEntitlement = (BookEntitlement)entitlement;
                    var entitlementResource = new EntitlementResource
                    {
                        ResourceUuid = bookEntitlement.ResourceUuid,
                        Properties = new Dictionary<string, string>
                        {
                            [EntitlementResourceDictionaryKeys.DEPLOYMENT_MODE] = bookEntitlement.AssignmentType,
                            [EntitlementResourceDictionaryKeys.DISPLAY_NAME] = bookEntitlement.ResourceName,
                            [EntitlementResourceDictionaryKeys.ORGANIZATION_GROUP_UUID] = bookEntitlement.RootOrganizationGroupUuid.ToString(),
                            [EntitlementResourceDictionaryKeys.PERSISTENT_IDENTIFIER] = bookEntitlement.PersistentIdentifier,
                            [EntitlementResourceDictionaryKeys.TYPE] = bookEntitlement.Type.ToString(),
                            [EntitlementResourceDictionaryKeys.FILE_TYPE] = bookEntitlement.FileType.ToString(),
                            [EntitlementResourceDictionaryKeys.VERSION] = VersionHelper.GetVersionInStandardFormat(bookEntitlement.Version, ResourceType.BOOKS),
                            [EntitlementResourceDictionaryKeys.RESOURCE_CONTEXT] = bookEntitlement.ResourceContext,
                            [EntitlementResourceDictionaryKeys.RESOURCE_ASSIGNMENT_SOURCE] = bookEntitlement.ResourceAssignmentSource,
                            [EntitlementResourceDictionaryKeys.STORE_ID] = bookEntitlement.ItunesStoreId
                        }
                    };

                    // Append entitlement metadata to resource properties
                    entitlementResource.Properties = EntitlementResourcePropertiesMerge.MergeEntitlementMetadataIntoProperties(entitlementResource.Properties,
                        bookEntitlement.EntitlementMetadata);

                    targetEntitlements.EntitlementResources.Add(entitlementResource);
                }
                catch (System.Exception ex) when (ex is NotImplementedException || ex is NotSupportedException)
                {
                    // Same error shape as the app converter: the not-supported prefix, the target,
                    // the resource uuid and the exception.
                    targetEntitlements.Errors.Add(
                        $"{RESOURCETYPENOTSUPPORTED}, target - {entitlement.Target}, ResourceUuid - {entitlement.ResourceUuid}, Exception - {ex}");
                }
            }

            return targetEntitlements;
        }

        /// <summary>
        /// Uses only base Entitlement members, so an entitlement of any subtype listed under
        /// TIME_WINDOW converts. The resource holds just the raw version and the resolved target,
        /// and no metadata merge is applied.
        /// </summary>
        private static EntitlementTargetResult GetTimeWindowEntitlements(IEnumerable<Entitlement> entitlements, ITargetResolver targetResolver)
        {
            var targetEntitlements = new EntitlementTargetResult();

            foreach (var entitlement in entitlements)
            {
                try
                {
                    // No cast is done here, so the target resolver call is the only step inside
                    // the try that these handlers are set up to catch.
                    var entitlementResource = new EntitlementResource
                    {
                        ResourceUuid = entitlement.ResourceUuid,
                        Properties = new Dictionary<string, string>
                        {
                            [EntitlementResourceDictionaryKeys.VERSION] = entitlement.Version,
                            [EntitlementResourceDictionaryKeys.TARGET] = targetResolver.ResolveTargetForResource(entitlement, ResourceType.TIME_WINDOW)
                        }
                    };

                    targetEntitlements.EntitlementResources.Add(entitlementResource);
                }
                catch (System.Exception ex) when (ex is NotImplementedException || ex is NotSupportedException)
                {
                    targetEntitlements.Errors.Add(
                        $"{RESOURCETYPENOTSUPPORTED}, target - {entitlement.Target}, ResourceUuid - {entitlement.ResourceUuid}, Exception - {ex}");
                }
            }

            return targetEntitlements;
        }

        /// <summary>
        /// TARGET holds the resolver's output, while POLICY_TARGET keeps the entitlement's own
        /// Target value, so both the resolved target and the raw target travel with the resource.
        /// POLICY_TYPE is the DeploymentMode name.
        /// </summary>
        private static EntitlementTargetResult GetUpdatePolicyEntitlements(IEnumerable<Entitlement> entitlements, ITargetResolver targetResolver)
        {
            var targetEntitlements = new EntitlementTargetResult();

            foreach (var entitlement in entitlements)
            {
                try
                {
                    // Every entitlement under UPDATE_POLICY must be an UpdatePolicyEntitlement,
                    // because its DeploymentMode and metadata are read from the cast value.
                    var updatePolicyEntitlement = (UpdatePolicyEntitlement)entitlement;
                    var entitlementResource = new EntitlementResource
                    {
                        ResourceUuid = entitlement.ResourceUuid,
                        Properties = new Dictionary<string, string>
                        {
                            [EntitlementResourceDictionaryKeys.TARGET] = targetResolver.ResolveTargetForResource(updatePolicyEntitlement, ResourceType.UPDATE_POLICY),
                            [EntitlementResourceDictionaryKeys.VERSION] = entitlement.Version,
                            [EntitlementResourceDictionaryKeys.POLICY_TARGET] = updatePolicyEntitlement.Target,
                            [EntitlementResourceDictionaryKeys.POLICY_TYPE] = updatePolicyEntitlement.DeploymentMode.ToString()
                        }
                    };

                    // Append entitlement metadata to resource properties
                    entitlementResource.Properties = EntitlementResourcePropertiesMerge.MergeEntitlementMetadataIntoProperties(
                        entitlementResource.Properties, updatePolicyEntitlement.EntitlementMetadata);

                    targetEntitlements.EntitlementResources.Add(entitlementResource);
                }
                catch (System.Exception ex) when (ex is NotImplementedException || ex is NotSupportedException)
                {
                    targetEntitlements.Errors.Add(
                        $"{RESOURCETYPENOTSUPPORTED}, target - {entitlement.Target}, ResourceUuid - {entitlement.ResourceUuid}, Exception - {ex}");
                }
            }

            return targetEntitlements;
        }

        /// <summary>
        /// Sub-resources are enriched in place by EnricherSubResources inside the object
        /// initializer, before the metadata merge. Errors here use their own message format, which
        /// has no not-supported prefix and adds the resource name.
        /// </summary>
        private static EntitlementTargetResult GetWorkflowEntitlements(IEnumerable<Entitlement> entitlements, ITargetResolver targetResolver)
        {
            var targetEntitlements = new EntitlementTargetResult();

            foreach (var entitlement in entitlements)
            {
                try
                {
                    var workflowEntitlement = (WorkflowEntitlement)entitlement;
                    // An empty ConfigBundleUuid is written as an empty string instead of the
                    // Guid's text form. WORKFLOW_TYPE and WORKFLOW_TARGET are the names of their
                    // values. SubResources is the same list the entitlement holds, after
                    // enrichment.
                    var entitlementResource = new EntitlementResource
                    {
                        ResourceUuid = workflowEntitlement.ResourceUuid,
                        Properties = new Dictionary<string, string>
                        {
                            [EntitlementResourceDictionaryKeys.DISPLAY_NAME] = workflowEntitlement.ResourceName,
                            [EntitlementResourceDictionaryKeys.ORGANIZATION_GROUP_UUID] = workflowEntitlement.RootOrganizationGroupUuid.ToString(),
                            [EntitlementResourceDictionaryKeys.TARGET] = targetResolver.ResolveTargetForResource(workflowEntitlement, ResourceType.WORKFLOWS),
                            [EntitlementResourceDictionaryKeys.VERSION] = workflowEntitlement.Version,
                            [EntitlementResourceDictionaryKeys.DEPLOYMENT_MODE] = workflowEntitlement.DeploymentMode.ToString(),
                            [EntitlementResourceDictionaryKeys.CONFIG_BUNDLE_ID] = workflowEntitlement.ConfigBundleUuid
                                                                                   != Guid.Empty
                                ? workflowEntitlement.ConfigBundleUuid.ToString()
                                : string.Empty,
                            [EntitlementResourceDictionaryKeys.SHOW_IN_CATALOG] = workflowEntitlement.ShowInCatalog.ToString(),
                            [EntitlementResourceDictionaryKeys.WORKFLOW_TYPE] = workflowEntitlement.WorkflowType.ToString(),
                            [EntitlementResourceDictionaryKeys.WORKFLOW_TARGET] = workflowEntitlement.WorkflowTarget.ToString()
                        },
                        SubResources = EnricherSubResources(workflowEntitlement, targetResolver),
                        AssignmentStatus = workflowEntitlement.AssignmentStatus
                    };

                    // Append entitlement metadata to resource properties
                    entitlementResource.Properties = EntitlementResourcePropertiesMerge.MergeEntitlementMetadataIntoProperties(
                        entitlementResource.Properties, workflowEntitlement.EntitlementMetadata);

                    targetEntitlements.EntitlementResources.Add(entitlementResource);
                }
                catch (System.Exception ex) when (ex is NotImplementedException || ex is NotSupportedException)
                {
                    // Sub-resource enrichment runs inside this try. A NotSupportedException from
                    // resolving one sub-resource's target therefore drops the whole workflow and
                    // ends up here.
                    targetEntitlements.Errors.Add(
                        $"target - {entitlement.Target}, ResourceName - {entitlement.ResourceName} WorkflowUuid - {entitlement.ResourceUuid}, Exception - {ex}");
                }
            }

            return targetEntitlements;
        }

        /// <summary>
        /// DEPLOYMENT_MODE is derived from AssignmentType through GetDeploymentModeForProfiles,
        /// while ASSIGNMENT_TYPE keeps the raw value, so both are sent. IS_WORKFLOW_DELETED comes
        /// straight from the profile's own flag rather than from comparing assignment types as apps
        /// do.
        /// </summary>
        private static EntitlementTargetResult GetProfileEntitlements(IEnumerable<Entitlement> entitlements, ITargetResolver targetResolver)
        {
            var targetEntitlements = new EntitlementTargetResult();

            foreach (var entitlement in entitlements)
            {
                try
                {
                    var profileEntitlement = (ProfileEntitlement)entitlement;
                    var entitlementResource = new EntitlementResource
                    {
                        ResourceUuid = profileEntitlement.ResourceUuid,
                        Properties = new Dictionary<string, string>
                        {
                            [EntitlementResourceDictionaryKeys.DISPLAY_NAME] = profileEntitlement.ResourceName,
                            [EntitlementResourceDictionaryKeys.RESOURCE_UNIQUE_KEY] = profileEntitlement.ResourceUniqueKey,
                            [EntitlementResourceDictionaryKeys.ORGANIZATION_GROUP_UUID] = profileEntitlement.RootOrganizationGroupUuid.ToString(),
                            [EntitlementResourceDictionaryKeys.TARGET] = targetResolver.ResolveTargetForResource(profileEntitlement, ResourceType.PROFILES),
                            [EntitlementResourceDictionaryKeys.CONTEXT] = profileEntitlement.Context.ToString(),
                            [EntitlementResourceDictionaryKeys.VERSION] = profileEntitlement.Version,
                            [EntitlementResourceDictionaryKeys.ASSIGNMENT_TYPE] = profileEntitlement.AssignmentType.ToString(),
                            [EntitlementResourceDictionaryKeys.DEPLOYMENT_MODE] = GetDeploymentModeForProfiles(profileEntitlement.AssignmentType).ToString(),
                            [EntitlementResourceDictionaryKeys.IS_WORKFLOW_DELETED] = profileEntitlement.IsWorkflowDeleted.ToString(),
                            [EntitlementResourceDictionaryKeys.PAYLOADTYPES] = profileEntitlement.PayloadKeys,
                            [EntitlementResourceDictionaryKeys.RESOURCE_SUB_TYPE] = profileEntitlement.ResourceSubType,
                            [EntitlementResourceDictionaryKeys.MANAGEMENT_TYPE] = profileEntitlement.ManagementType,
                            [EntitlementResourceDictionaryKeys.IS_GEOFENCE_PROFILE] = profileEntitlement.IsGeofenceProfile.ToString(),
                            [EntitlementResourceDictionaryKeys.RESOURCE_CREATED_AT] = profileEntitlement.ResourceCreatedAt
                        },
                        AssignmentStatus = profileEntitlement.AssignmentStatus
                    };

                    // The delivery method and the three boolean flags below are added only when
                    // present or true, so a missing key means unset or false. Each key must be
                    // absent from the initializer above, or Add throws.
                    if (profileEntitlement.DeliveryMethod.HasValue)
                    {
                        entitlementResource.Properties.Add(EntitlementResourceDictionaryKeys.DELIVERY_METHOD, profileEntitlement.DeliveryMethod.Value.ToString());
                    }

                    if (profileEntitlement.IsEscrowGatewayProfile)
                    {
                        // The stored value is bool.TrueString, "True", which matches the text the
                        // initializer's bool.ToString() values produce.
                        entitlementResource.Properties.Add(EntitlementResourceDictionaryKeys.ISESCROWGATEWAYPROFILE, bool.TrueString);
                    }

                    if (profileEntitlement.IsTimeScheduleProfile)
                    {
                        entitlementResource.Properties.Add(EntitlementResourceDictionaryKeys.ISTIMESCHEDULEPROFILE, bool.TrueString);
                    }

                    if(profileEntitlement.IsDerivedCredentialsProfile){
                        entitlementResource.Properties.Add(EntitlementResourceDictionaryKeys.ISDERIVEDCREDENTIALSPROFILE, bool.TrueString);
                    }

                    // Append entitlement metadata to resource properties
                    entitlementResource.Properties = EntitlementResourcePropertiesMerge.MergeEntitlementMetadataIntoProperties(
                        entitlementResource.Properties, profileEntitlement.EntitlementMetadata);

                    targetEntitlements.EntitlementResources.Add(entitlementResource);
                }
                catch (System.Exception ex) when (ex is NotImplementedException || ex is NotSupportedException)
                {
                    targetEntitlements.Errors.Add(
                        $"{RESOURCETYPENOTSUPPORTED}, target - {entitlement.Target}, WorkflowUuid - {entitlement.ResourceUuid}, Exception - {ex}");
                }
            }

            return targetEntitlements;
        }

        /// <summary>
        /// Builds the resource from base Entitlement members, so any subtype converts. Fields that
        /// only AssetEntitlement has come from AddAssetSpecificProperties, which changes nothing
        /// for other subtypes. The error string carries only the ResourceUuid and the exception.
        /// </summary>
        private static EntitlementTargetResult GetAssetEntitlements(IEnumerable<Entitlement> entitlements, ITargetResolver targetResolver)
        {
            var targetEntitlements = new EntitlementTargetResult();

            foreach (var entitlement in entitlements)
            {
                try
                {
                    var entitlementResource = new EntitlementResource
                    {
                        ResourceUuid = entitlement.ResourceUuid,
                        AssignmentStatus = entitlement.AssignmentStatus,
                        Properties = new Dictionary<string, string>
                        {
                            [EntitlementResourceDictionaryKeys.DISPLAY_NAME] = entitlement.ResourceName,
                            [EntitlementResourceDictionaryKeys.ORGANIZATION_GROUP_UUID] = entitlement.RootOrganizationGroupUuid.ToString(),
                            [EntitlementResourceDictionaryKeys.TARGET] = targetResolver.ResolveTargetForResource(entitlement, ResourceType.ASSET),
                            [EntitlementResourceDictionaryKeys.VERSION] = entitlement.Version
                        }
                    };

                    // Add asset-specific optional properties
                    AddAssetSpecificProperties(entitlementResource, entitlement);

                    // Append entitlement metadata to resource properties
                    entitlementResource.Properties = EntitlementResourcePropertiesMerge.MergeEntitlementMetadataIntoProperties(
                        entitlementResource.Properties, entitlement.EntitlementMetadata);

                    targetEntitlements.EntitlementResources.Add(entitlementResource);
                }
                catch (System.Exception ex) when (ex is NotImplementedException || ex is NotSupportedException)
                {
                    targetEntitlements.Errors.Add(
                        $"{RESOURCETYPENOTSUPPORTED}, {entitlement.ResourceUuid}, Exception - {ex}");
                }
            }

            return targetEntitlements;
        }

        /// <summary>
        /// Pattern-matches to AssetEntitlement and returns without changes for any other
        /// entitlement type. For an asset, CONTEXT is always added, and PAYLOADTYPES is added only
        /// when PayloadKeys has non-whitespace text; for example, "  " is skipped.
        /// </summary>
        private static void AddAssetSpecificProperties(EntitlementResource entitlementResource, Entitlement resourceEntitlement)
        {
            if (!(resourceEntitlement is AssetEntitlement assetEntitlement))
            {
                return;
            }

            entitlementResource.Properties.Add(EntitlementResourceDictionaryKeys.CONTEXT, assetEntitlement.Context.ToString());

            if (!string.IsNullOrWhiteSpace(assetEntitlement.PayloadKeys))
            {
                entitlementResource.Properties.Add(EntitlementResourceDictionaryKeys.PAYLOADTYPES, assetEntitlement.PayloadKeys);
            }
        }

        /// <summary>
        /// Sub-resources are passed through as the entitlement holds them, without the
        /// per-sub-resource target resolution that workflows get. The two retry keys are literal
        /// strings, so a change to EntitlementResourceDictionaryKeys does not touch them.
        /// </summary>
        private static EntitlementTargetResult GetProductEntitlements(IEnumerable<Entitlement> entitlements, ITargetResolver targetResolver)
        {
            var targetEntitlements = new EntitlementTargetResult();

            foreach (var entitlement in entitlements)
            {
                try
                {
                    // Every entitlement under PROVISIONING_PRODUCT must be a ProductEntitlement;
                    // MaxJobRetryCount and AutoRetry are written with ToString.
                    var productEntitlement = (ProductEntitlement)entitlement;
                    var entitlementResource = new EntitlementResource
                    {
                        ResourceUuid = productEntitlement.ResourceUuid,
                        Properties = new Dictionary<string, string>
                        {
                            [EntitlementResourceDictionaryKeys.RESOURCE_NAME] = productEntitlement.ResourceName,
                            [EntitlementResourceDictionaryKeys.VERSION] = productEntitlement.Version,
                            ["max_job_retry_count"] = productEntitlement.MaxJobRetryCount.ToString(),
                            [EntitlementResourceDictionaryKeys.TARGET] = targetResolver.ResolveTargetForResource(productEntitlement, ResourceType.PROVISIONING_PRODUCT),
                            [EntitlementResourceDictionaryKeys.DEPLOYMENT_MODE] =
                                productEntitlement.DeploymentMode.ToString(),
                            ["auto_retry"] = productEntitlement.AutoRetry.ToString()
                        },
                        SubResources = productEntitlement.SubResources,
                        AssignmentStatus = productEntitlement.AssignmentStatus
                    };

                    // Append entitlement metadata to resource properties
                    entitlementResource.Properties = EntitlementResourcePropertiesMerge.MergeEntitlementMetadataIntoProperties(
                        entitlementResource.Properties, productEntitlement.EntitlementMetadata);

                    targetEntitlements.EntitlementResources.Add(entitlementResource);
                }
                catch (System.Exception ex) when (ex is NotImplementedException || ex is NotSupportedException)
                {
                    targetEntitlements.Errors.Add($"{RESOURCETYPENOTSUPPORTED}, {entitlement.ResourceUuid}, Exception - {ex}");
                }
            }

            return targetEntitlements;
        }

        /// <summary>
        /// Copies the domain-join settings directly into properties, with no metadata merge and no
        /// sub-resources. Enum, date and flag values are turned into text with ToString, and string
        /// fields are stored as received.
        /// </summary>
        private static EntitlementTargetResult GetDomainJoinEntitlements(IEnumerable<Entitlement> entitlements, ITargetResolver targetResolver)
        {
            var targetEntitlements = new EntitlementTargetResult();

            foreach (var entitlement in entitlements)
            {
                try
                {
                    // Every entitlement under DOMAIN_JOIN_CONFIG must be a
                    // DomainJoinConfigEntitlement; the configuration name goes under
                    // DOMAIN_JOIN_CONFIG_NAME rather than DISPLAY_NAME.
                    var domainJoinEntitlement = (DomainJoinConfigEntitlement)entitlement;
                    var entitlementResource = new EntitlementResource
                    {
                        ResourceUuid = domainJoinEntitlement.ResourceUuid,
                        AssignmentStatus = domainJoinEntitlement.AssignmentStatus,
                        Properties = new Dictionary<string, string>
                        {
                            [EntitlementResourceDictionaryKeys.ENTITLEMENT_STATUS] = domainJoinEntitlement.EntitlementStatus.ToString(),
                            [EntitlementResourceDictionaryKeys.MACHINE_NAME_FORMAT] = domainJoinEntitlement.MachineNameFormat,
                            [EntitlementResourceDictionaryKeys.ORGANIZATION_UNIT] = domainJoinEntitlement.OrganizationUnit,
                            [EntitlementResourceDictionaryKeys.DOMAIN_JOIN_TYPE] = domainJoinEntitlement.DomainJoinType,
                            [EntitlementResourceDictionaryKeys.ORGANIZATION_GROUP_UUID] = domainJoinEntitlement.RootOrganizationGroupUuid.ToString(),
                            [EntitlementResourceDictionaryKeys.DOMAIN_JOIN_CONFIG_NAME] = domainJoinEntitlement.ResourceName,
                            [EntitlementResourceDictionaryKeys.ASSIGNMENTTYPE] = domainJoinEntitlement.AssignmentType.ToString(),
                            [EntitlementResourceDictionaryKeys.DOMAIN_NAME] = domainJoinEntitlement.DomainName,
                            [EntitlementResourceDictionaryKeys.TARGET] = targetResolver.ResolveTargetForResource(domainJoinEntitlement, ResourceType.DOMAIN_JOIN_CONFIG),
                            [EntitlementResourceDictionaryKeys.MODIFIED_ON] = domainJoinEntitlement.ModifiedOn.ToString(),
                            [EntitlementResourceDictionaryKeys.ENABLE_ADMIN_RIGHTS] = domainJoinEntitlement.EnableAdminRights.ToString(),
                            [EntitlementResourceDictionaryKeys.LOCAL_USERNAME] = domainJoinEntitlement.LocalUserName.ToString()
                        }
                    };
                    targetEntitlements.EntitlementResources.Add(entitlementResource);
                }
                catch (System.Exception ex) when (ex is NotImplementedException || ex is NotSupportedException)
                {
                    targetEntitlements.Errors.Add($"{RESOURCETYPENOTSUPPORTED}, {entitlement.ResourceUuid}, Exception - {ex}");
                }
            }

            return targetEntitlements;
        }

        /// <summary>
        /// The null-conditional chains store null for DEPLOYMENT_DELAY_DAYS,
        /// POST_DEPLOYMENT_ENFORCEMENT_DELAY_DAYS and VERSION_TYPE when AutoUpdate or the inner
        /// value is missing. For example, an AutoUpdate with DeploymentDelayDays 7 and no
        /// VersionType gives "7" and null. No metadata merge is applied.
        /// </summary>
        private static EntitlementTargetResult GetOsUpdateEntitlements(IEnumerable<Entitlement> entitlements, ITargetResolver targetResolver)
        {
            var targetEntitlements = new EntitlementTargetResult();

            foreach (var entitlement in entitlements)
            {
                try
                {
                    var osUpdateEntitlement = (OsUpdateEntitlement)entitlement;
                    var entitlementResource = new EntitlementResource
                    {
                        ResourceUuid = osUpdateEntitlement.ResourceUuid,
                        AssignmentStatus = osUpdateEntitlement.AssignmentStatus,
                        Properties = new Dictionary<string, string>
                        {
                            [EntitlementResourceDictionaryKeys.DISPLAY_NAME] = osUpdateEntitlement.ResourceName,
                            [EntitlementResourceDictionaryKeys.ORGANIZATION_GROUP_UUID] = osUpdateEntitlement.RootOrganizationGroupUuid.ToString(),
                            [EntitlementResourceDictionaryKeys.OS_VERSION] = osUpdateEntitlement.OsVersion,
                            [EntitlementResourceDictionaryKeys.DEVICE_UPDATE_DEPLOYMENT_UUID] = osUpdateEntitlement.DeviceUpdateDeploymentUuid.ToString(),
                            [EntitlementResourceDictionaryKeys.DEPLOYMENT_START_TIME] = osUpdateEntitlement.DeploymentStartTime,
                            [EntitlementResourceDictionaryKeys.DETAILS_URL] = osUpdateEntitlement.DetailsUrl,
                            [EntitlementResourceDictionaryKeys.DEPLOYMENT_DELAY_DAYS] = osUpdateEntitlement.AutoUpdate?.DeploymentDelayDays?.ToString(),
                            [EntitlementResourceDictionaryKeys.POST_DEPLOYMENT_ENFORCEMENT_DELAY_DAYS] = osUpdateEntitlement.AutoUpdate?.PostDeploymentEnforcementDelayDays?.ToString(),
                            [EntitlementResourceDictionaryKeys.VERSION_TYPE] = osUpdateEntitlement.AutoUpdate?.VersionType?.ToString(),
                            [EntitlementResourceDictionaryKeys.VERSION_AGNOSTIC_IDENTIFIER] = osUpdateEntitlement.VersionAgnosticIdentifier,
                            [EntitlementResourceDictionaryKeys.TARGET] = targetResolver.ResolveTargetForResource(osUpdateEntitlement, ResourceType.OSUPDATE)
                        }
                    };
                    targetEntitlements.EntitlementResources.Add(entitlementResource);
                }
                catch (System.Exception ex) when (ex is NotImplementedException || ex is NotSupportedException)
                {
                    targetEntitlements.Errors.Add($"{RESOURCETYPENOTSUPPORTED}, {entitlement.ResourceUuid}, Exception - {ex}");
                }
            }

            return targetEntitlements;
        }

        /// <summary>
        /// Produces only the display name and version plus merged metadata; no TARGET is resolved
        /// for compliance policies. Base Entitlement members are enough, so no cast is needed.
        /// </summary>
        private static EntitlementTargetResult GetCompliancePolicyEntitlements(IEnumerable<Entitlement> entitlements, ITargetResolver targetResolver)
        {
            var targetEntitlements = new EntitlementTargetResult();

            foreach (var entitlement in entitlements)
            {
                var entitlementResource = new EntitlementResource
                {
                    ResourceUuid = entitlement.ResourceUuid,
                    AssignmentStatus = entitlement.AssignmentStatus,
                    Properties = new Dictionary<string, string>
                    {
                        [EntitlementResourceDictionaryKeys.DISPLAY_NAME] = entitlement.ResourceName,
                        [EntitlementResourceDictionaryKeys.VERSION] = entitlement.Version
                    }
                };

                // Append entitlement metadata to resource properties
                entitlementResource.Properties = EntitlementResourcePropertiesMerge.MergeEntitlementMetadataIntoProperties(entitlementResource.Properties, entitlement.EntitlementMetadata);

                targetEntitlements.EntitlementResources.Add(entitlementResource);
            }

            return targetEntitlements;
        }

        /// <summary>
        /// Besides the shared fields, the resource carries ArticleId and two optional identifiers
        /// stored under literal keys. A null DeploymentVersionUuid or ExternalUpdateUuid stores
        /// null for its key, and no metadata merge is applied.
        /// </summary>
        private static EntitlementTargetResult GetTargetedSystemUpdateEntitlements(IEnumerable<Entitlement> entitlements, ITargetResolver targetResolver)
        {
            var targetEntitlements = new EntitlementTargetResult();

            foreach (var entitlement in entitlements)
            {
                try
                {
                    var targetedSystemUpdateEntitlement = entitlement as TargetedSystemUpdateEntitlement;
                    var entitlementResource = new EntitlementResource()
                    {
                        ResourceUuid = targetedSystemUpdateEntitlement.ResourceUuid,
                        AssignmentStatus = targetedSystemUpdateEntitlement.AssignmentStatus,
                        Properties = new Dictionary<string, string>
                        {
                            [EntitlementResourceDictionaryKeys.DEPLOYMENT_MODE] = targetedSystemUpdateEntitlement.DeploymentMode.ToString(),
                            [EntitlementResourceDictionaryKeys.DISPLAY_NAME] = targetedSystemUpdateEntitlement.ResourceName,
                            [EntitlementResourceDictionaryKeys.ORGANIZATION_GROUP_UUID] = targetedSystemUpdateEntitlement.RootOrganizationGroupUuid.ToString(),
                            [EntitlementResourceDictionaryKeys.TARGET] = targetResolver.ResolveTargetForResource(targetedSystemUpdateEntitlement, ResourceType.TARGETED_SYSTEM_UPDATE),
                            [EntitlementResourceDictionaryKeys.CONTEXT] = targetedSystemUpdateEntitlement.Context.ToString(),
                            [EntitlementResourceDictionaryKeys.VERSION] = targetedSystemUpdateEntitlement.Version,
                            [EntitlementResourceDictionaryKeys.ARTICLE_ID] = targetedSystemUpdateEntitlement.ArticleId,
                            ["deployment_version_uuid"] = targetedSystemUpdateEntitlement.DeploymentVersionUuid?.ToString(),
                            ["external_update_uuid"] = targetedSystemUpdateEntitlement.ExternalUpdateUuid?.ToString()
                        }
                    };
                    targetEntitlements.EntitlementResources.Add(entitlementResource);
                }
                catch (System.Exception ex) when (ex is NotImplementedException || ex is NotSupportedException)
                {
                    targetEntitlements.Errors.Add($"{RESOURCETYPENOTSUPPORTED}, {entitlement.ResourceUuid}, Exception - {ex}");
                }
            }

            return targetEntitlements;
        }

        /// <summary>
        /// Carries the baseline's blob hash, template name, creation time and LGPO flag alongside
        /// the common fields. No metadata merge is applied.
        /// </summary>
        private static EntitlementTargetResult GetBaselineEntitlements(IEnumerable<Entitlement> entitlements, ITargetResolver targetResolver)
        {
            var targetEntitlements = new EntitlementTargetResult();

            foreach (var entitlement in entitlements)
            {
                try
                {
                    // Every entitlement under BASELINE must be a BaselineEntitlement. The LGPO
                    // flag is written as "True" or "False".
                    var baselineEntitlement = (BaselineEntitlement)entitlement;
                    var entitlementResource = new EntitlementResource
                    {
                        ResourceUuid = baselineEntitlement.ResourceUuid,
                        AssignmentStatus = baselineEntitlement.AssignmentStatus,
                        Properties = new Dictionary<string, string>
                        {
                            [EntitlementResourceDictionaryKeys.DISPLAY_NAME] = baselineEntitlement.ResourceName,
                            [EntitlementResourceDictionaryKeys.VERSION] = baselineEntitlement.Version,
                            [EntitlementResourceDictionaryKeys.ORGANIZATION_GROUP_UUID] = baselineEntitlement.RootOrganizationGroupUuid.ToString(),
                            [EntitlementResourceDictionaryKeys.TARGET] = targetResolver.ResolveTargetForResource(baselineEntitlement, ResourceType.BASELINE),
                            [EntitlementResourceDictionaryKeys.BLOB_HASH] = baselineEntitlement.BlobHash,
                            [EntitlementResourceDictionaryKeys.IS_LGPO_WITHOUT_CUSTOMIZATION] = baselineEntitlement.IsLgpoBaselineWithoutCustomization.ToString(),
                            [EntitlementResourceDictionaryKeys.TEMPLATE_NAME] = baselineEntitlement.ResourceTemplateName,
                            [EntitlementResourceDictionaryKeys.RESOURCE_CREATED_AT] = baselineEntitlement.ResourceCreatedAt
                        }
                    };
                    targetEntitlements.EntitlementResources.Add(entitlementResource);
                }
                catch (System.Exception ex) when (ex is NotImplementedException || ex is NotSupportedException)
                {
                    targetEntitlements.Errors.Add($"{RESOURCETYPENOTSUPPORTED}, target - {entitlement.Target}, ResourceUuid - {entitlement.ResourceUuid}, Exception - {ex}");
                }
            }

            return targetEntitlements;
        }

        /// <summary>
        /// Mutates the workflow's own sub-resources in place and returns that same list, so the
        /// resource and the entitlement share it. APPS and PROFILES sub-resources get a TARGET that
        /// overwrites any existing one; sub-resources of other types pass through untouched.
        /// </summary>
        private static List<SubResource> EnricherSubResources(WorkflowEntitlement workflowEntitlement, ITargetResolver targetResolver)
        {
            foreach (var subResource in workflowEntitlement.SubResources)
            {
                if (subResource.ResourceType == ResourceType.APPS)
                {
                    // The target is resolved while APP_TARGET_IDENTIFIER is still present, so the
                    // resolver sees the sub-resource as received. Removing the key afterwards does
                    // nothing when it is absent.
                    subResource.Properties[EntitlementResourceDictionaryKeys.TARGET] = targetResolver.ResolveTargetForSubResource(subResource);

                    // Project DesiredState accepts either target or app_target_identifier for subresource apps and command line is using app_target_identifier.
                    // Remove it to remove confusion.
                    subResource.Properties.Remove(EntitlementResourceDictionaryKeys.APP_TARGET_IDENTIFIER);
                }

                if (subResource.ResourceType == ResourceType.PROFILES)
                {
                    subResource.Properties[EntitlementResourceDictionaryKeys.TARGET] = targetResolver.ResolveTargetForSubResource(subResource);
                }
            }

            return workflowEntitlement.SubResources;
        }

        /// <summary>
        /// Only AUTO maps to AUTO; every other ProfileAssignmentType, UPGRADE included, maps to
        /// ON_DEMAND. For example, an UPGRADE profile gets ASSIGNMENT_TYPE "UPGRADE" and
        /// DEPLOYMENT_MODE "ON_DEMAND".
        /// </summary>
        private static DeploymentMode GetDeploymentModeForProfiles(ProfileAssignmentType assignmentType)
        {
            // This method initially converted the assignment type to deployment mode and added this property (deployment_mode) to profiles properties.
            // This was used by both tablet and macos to determine if the assignment type of the profile for no policy scenario.
            // Essentially, ON_DEMAND (this is custom) if the assignment type is UPGRADE since we don't want this profile to be installed for new enrollments.
            // Current Android framework still relies on this, so continue to inject deployment mode (as ON_DEMAND) even though, this is not used by the corresponding agent frameworks.
            if (assignmentType == ProfileAssignmentType.AUTO)
            {
                return DeploymentMode.AUTO;
            }

            return DeploymentMode.ON_DEMAND;
        }

        /// <summary>
        /// Adds each optional app field only when it has a value, using Add, so none of these keys
        /// may already be set by the initializer in GetApplicationEntitlements. Unset values leave
        /// the key out entirely, while the optional keys in the initializer are stored as null.
        /// </summary>
        private static void AddApplicationOptionalProperties(EntitlementResource entitlementResource,
            ApplicationEntitlement applicationEntitlement)
        {
            if (applicationEntitlement.ApplicationConfigurationBlobUuid != null)
            {
                entitlementResource.Properties.Add(EntitlementResourceDictionaryKeys.APPLICATION_CONFIGURATION_BLOB_UUID,
                    applicationEntitlement.ApplicationConfigurationBlobUuid.Value.ToString());
            }

            if (!string.IsNullOrWhiteSpace(applicationEntitlement.AppTrackId))
            {
                entitlementResource.Properties.Add(EntitlementResourceDictionaryKeys.APPLICATION_TRACK_IDENTIFIER, applicationEntitlement.AppTrackId);
            }

            if (applicationEntitlement.AppPreReleaseVersion.HasValue)
            {
                entitlementResource.Properties.Add(EntitlementResourceDictionaryKeys.APPLICATION_PRE_RELEASE_VERSION,
                    applicationEntitlement.AppPreReleaseVersion.Value.ToString());
            }

            if (applicationEntitlement.VPNProfileUuid.HasValue)
            {
                entitlementResource.Properties.Add(EntitlementResourceDictionaryKeys.VPN_PROFILE_UUID,
                    applicationEntitlement.VPNProfileUuid.Value.ToString());
            }

            if (applicationEntitlement.AFWVPNProfileUuid.HasValue)
            {
                entitlementResource.Properties.Add(EntitlementResourceDictionaryKeys.AFW_VPN_PROFILE_UUID, applicationEntitlement.AFWVPNProfileUuid.Value.ToString());
            }

            if (applicationEntitlement.SDKSettingsProfileUuid.HasValue)
            {
                entitlementResource.Properties.Add(EntitlementResourceDictionaryKeys.SDK_SETTINGS_PROFILE_UUID,
                    applicationEntitlement.SDKSettingsProfileUuid.Value.ToString());
            }

            if (applicationEntitlement.AppSettingsProfileUuid.HasValue)
            {
                entitlementResource.Properties.Add(EntitlementResourceDictionaryKeys.APP_SETTINGS_PROFILE_UUID,
                    applicationEntitlement.AppSettingsProfileUuid.Value.ToString());
            }

            if (applicationEntitlement.MacOSPKGInfoBlobUuid.HasValue)
            {
                // Nullable ToString on a set value gives the same text as Value.ToString(), so
                // this branch and the Size, ModifiedOn and version-part branches below produce the
                // same form as the branches that use Value.
                entitlementResource.Properties.Add(EntitlementResourceDictionaryKeys.MACOS_PKG_INFO_BLOB_UUID, applicationEntitlement.MacOSPKGInfoBlobUuid.ToString());
            }

            if (applicationEntitlement.Size.HasValue)
            {
                entitlementResource.Properties.Add(EntitlementResourceDictionaryKeys.SIZE_IN_KB, applicationEntitlement.Size.ToString());
            }

            if (applicationEntitlement.ModifiedOn.HasValue)
            {
                entitlementResource.Properties.Add(EntitlementResourceDictionaryKeys.MODIFIED_ON, applicationEntitlement.ModifiedOn.ToString());
            }

            // The four version parts are added independently, so a resource can carry
            // VERSION_MAJOR and VERSION_MINOR without VERSION_BUILD or VERSION_REVISION.
            if (applicationEntitlement.VersionMajor.HasValue)
            {
                entitlementResource.Properties.Add(EntitlementResourceDictionaryKeys.VERSION_MAJOR, applicationEntitlement.VersionMajor.ToString());
            }

            if (applicationEntitlement.VersionMinor.HasValue)
            {
                entitlementResource.Properties.Add(EntitlementResourceDictionaryKeys.VERSION_MINOR, applicationEntitlement.VersionMinor.ToString());
            }

            if (applicationEntitlement.VersionBuild.HasValue)
            {
                entitlementResource.Properties.Add(EntitlementResourceDictionaryKeys.VERSION_BUILD, applicationEntitlement.VersionBuild.ToString());
            }

            if (applicationEntitlement.VersionRevision.HasValue)
            {
                entitlementResource.Properties.Add(EntitlementResourceDictionaryKeys.VERSION_REVISION, applicationEntitlement.VersionRevision.ToString());
            }

            // Deployment parameter strings that are only whitespace are skipped, the same rule
            // AppTrackId follows above.
            if (!string.IsNullOrWhiteSpace(applicationEntitlement.ApplicationDeploymentParameters))
            {
                entitlementResource.Properties.Add(EntitlementResourceDictionaryKeys.ADPPROPERTIES, applicationEntitlement.ApplicationDeploymentParameters);
            }

            // The extended properties follow the same add-only-when-set rule and run on the same
            // dictionary, before the metadata merge in the caller.
            AddApplicationOptionalPropertiesExtended(entitlementResource, applicationEntitlement);
        }

        private static void AddApplicationOptionalPropertiesExtended(EntitlementResource entitlementResource,
            ApplicationEntitlement applicationEntitlement)
        {
            // A DeploymentStatus that is null, empty or whitespace leaves DEPLOYMENT_STATUS out.
            if (!string.IsNullOrWhiteSpace(applicationEntitlement.DeploymentStatus))
            {
                entitlementResource.Properties.Add(EntitlementResourceDictionaryKeys.DEPLOYMENT_STATUS, applicationEntitlement.DeploymentStatus);
            }
        }

        /// <summary>
        /// Shared core of both public entry points: it validates the input, fetches raw
        /// entitlements from the derived class, filters and converts them type by type, and packs
        /// the result. The diagnostic path differs only in which abstract method is called and in
        /// copying EsDiagnostic into the result.
        /// </summary>
        private async Task<DiagnosticResponse> GetEntitlementInformationAsync(DeviceStateEntity deviceState, IEnumerable<ResourceType> resourceTypes,
            DiagnosticRequest diagnosticContext, CancellationToken cancellationToken, bool isOfflineCheckin = false)
        {
            // EnsureThat throws ArgumentNullException for the null checks and ArgumentException
            // for an empty Uuid, and does so before any derived-class call is made. Both the
            // "default_attribute" and the "system_information" segments must be non-null.
            Ensure.That(deviceState, nameof(deviceState)).IsNotNull();
            Ensure.That(deviceState.Uuid, nameof(deviceState.Uuid)).IsNotEmpty();
            Ensure.That(deviceState.Segments).IsNotNull();
            Ensure.That(deviceState.Segments["default_attribute"], "DefaultAttributes").IsNotNull();
            Ensure.That(deviceState.Segments["system_information"], "SystemInformation").IsNotNull();

            // The request is built from the device state once and reused for the entitlement
            // fetch, for the target resolver and for the unsupported-type log message.
            var request = new DeviceEntitlementsRequest();
            request.Initialize(deviceState);

            EntitlementResourcesResponse resourcesResponse = null;
            EntitlementDiagnosticResponse diagnosticResponse = null;

            // A null diagnosticContext picks the plain fetch. Otherwise the diagnostic fetch
            // supplies both the resources response converted below and the EsDiagnostic copied at
            // the end.
            if (diagnosticContext == null)
            {
                resourcesResponse = await GetDeviceEntitlementsAsync(request, resourceTypes, cancellationToken, isOfflineCheckin).ConfigureAwait(false);
            }
            else
            {
                diagnosticResponse = await GetDeviceEntitlementsDiagnosticAsync(request, resourceTypes, diagnosticContext, cancellationToken, isOfflineCheckin)
                    .ConfigureAwait(false);
                resourcesResponse = diagnosticResponse.ResourcesResponse;
            }

            // Only types that yield at least one converted resource get an entry.
            var entitlementResources = new Dictionary<ResourceType, IList<EntitlementResource>>();
            // One resolver serves every type and every entitlement in this call.
            var targetResolver = targetResolverFactory.GetInstance(request);

            // Each key is a ResourceType and each value holds that type's raw entitlements as
            // returned by the derived class.
            foreach (var entitlement in resourcesResponse.Entitlements)
            {
                // Filtering happens before the supported-type check, so the factory is asked for a
                // filter even for types that have no converter.
                var filteredEntitlements = entitledResourceFilterFactory.GetInstance(entitlement.Key).FilterEntitlements(entitlement.Value);
                var filteredEntitlement = new KeyValuePair<ResourceType, IEnumerable<Entitlement>>(entitlement.Key, filteredEntitlements);

                if (ResourceResolver.ContainsKey(filteredEntitlement.Key))
                {
                    // For example, the key PROFILES calls GetProfileEntitlements with the filtered
                    // profiles and the shared resolver, and gets back its resources and error
                    // strings.
                    var targetResult = ResourceResolver[filteredEntitlement.Key](filteredEntitlement.Value, targetResolver);

                    // If the filtered list was empty, or every entitlement of the type failed, the
                    // type is left out of the response instead of mapping to an empty list.
                    if (targetResult.EntitlementResources.Any())
                    {
                        entitlementResources[filteredEntitlement.Key] = targetResult.EntitlementResources;
                    }

                    if (targetResult.Errors.Any())
                    {
                        // All errors for one type are joined with commas into a single log entry;
                        // they do not change the response.
                        logger.LogError(string.Join(",", targetResult.Errors));
                    }
                }
                else
                {
                    // A type without a converter is logged with the device type and skipped. For
                    // example, a type returned by the derived class but missing from
                    // ResourceResolver never appears in the response.
                    logger.LogError("{RESOURCETYPENOTSUPPORTED}, Type - {Type}, DeviceType - {DeviceType}",
                        RESOURCETYPENOTSUPPORTED, entitlement.Key, request.DeviceType);
                }
            }

            // The second argument is always an empty string. SupportedTypes is copied into a new
            // list, and the evaluation timestamp is passed through from the derived class's
            // response.
            var entitlementResponse = new EntitlementResponse(entitlementResources, string.Empty, resourcesResponse.EvaluationTimeStamp,
                resourcesResponse.SupportedTypes.ToList());

            // EsDiagnostic is read only on the diagnostic path, where diagnosticResponse is set;
            // on the plain path it stays null.
            return new DiagnosticResponse
            {
                EsDiagnostic = diagnosticContext != null ? diagnosticResponse.EsDiagnostic : null,
                EntitlementResponse = entitlementResponse
            };
        }
    }
}
