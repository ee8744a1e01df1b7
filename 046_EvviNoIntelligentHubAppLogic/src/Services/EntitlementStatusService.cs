/*
 * Keeps an in-memory cache of native entitlements, read from the entitlement database, and keeps
 * it up to date from status reports. Reports come in three ways: application install progress,
 * workflow audit records from the hub client platform, and plain entitlement objects. Each report
 * is matched to a cached entitlement, and only the ones that match and change are passed on to the
 * entitlement service for saving. Messenger events start a full enrichment pass (refresh cache,
 * pull every status, persist) or a single update. Two semaphores are used in a fixed order: the
 * enrichment lock is outer, the entitlement lock is inner and is taken for each lookup.
 */
namespace EvviNo.IntelligentHub.App.Logic.Services
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;

    using global::Microsoft.Extensions.Logging;
    using global::Microsoft.Toolkit.Mvvm.Messaging;

    using EvviNo.Hub.HubApi.Apps;
    using EvviNo.IntelligentHub.App.Logic.Events.Catalog;
    using EvviNo.IntelligentHub.App.Logic.Interfaces;
    using EvviNo.IntelligentHub.Modules.Infra.Contract.Events;
    using EvviNo.IntelligentHub.Modules.Infra.Contract.Extensions;
    using EvviNo.IntelligentHub.Modules.Infra.Contract.HubClientPlatformCommunication;
    using EvviNo.IntelligentHub.Modules.Infra.Contract.Models;
    using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;
    using EvviNo.IntelligentHub.Storage.Contract.Enums;
    using EvviNo.IntelligentHub.Storage.Contract.Models;

    /// <summary>
    /// Registers its messenger handlers in the constructor and unregisters them in Dispose, so an
    /// instance reacts to events for as long as it is alive.
    /// </summary>
    public class EntitlementStatusService : IEntitlementStatusService, IDisposable
    {
        private readonly ILogger<EntitlementStatusService> logger;
        private readonly IMessenger messenger;
        private readonly IApplicationInstallationService applicationInstallationService;
        private readonly IEntitlementDbService entitlementDbService;
        /// <summary>
        /// Lets only one full enrichment pass run at a time, so two refresh events that arrive
        /// close together do not run their passes over each other.
        /// </summary>
        private readonly SemaphoreSlim enrichEntitlements = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Guards reads and writes of cached entitlements and of LatestStatusList. SemaphoreSlim is
        /// not reentrant, so code that holds it must call TryFindEntitlement directly and never a
        /// FindAndUpdateEntitlementAsync overload.
        /// </summary>
        private readonly SemaphoreSlim updateEntitlementStatus = new SemaphoreSlim(1, 1);
        private readonly IEntitlementService entitlementService;
        private readonly IHubClientPlatformCommunicationOperations hubClientPlatformCommunicationOperations;
        /// <summary>
        /// Cached entitlements keyed by package family name, else version hash, else AppId. The
        /// workflow lookup expects keys of the form "MDM-{uuid}-Native-WORKFLOWS".
        /// </summary>
        private ConcurrentDictionary<string, Entitlement> NativeEntitlements { get; set; } = new ();
        /// <summary>
        /// Last applied SequenceId for each install status, keyed by the status object's
        /// GetHashCode, so which reports share an entry depends on that type's hashing.
        /// </summary>
        private ConcurrentDictionary<int, string> LatestStatusList { get; set; } = new ();

        public EntitlementStatusService(
            ILogger<EntitlementStatusService> logger,
            IMessenger messenger,
            IApplicationInstallationService applicationInstallationService,
            IEntitlementDbService entitlementDbService,
            IEntitlementService entitlementService,
            IHubClientPlatformCommunicationOperations hubClientPlatformCommunicationOperations)
        {
            this.logger = logger;
            this.messenger = messenger;
            this.applicationInstallationService = applicationInstallationService;
            this.entitlementDbService = entitlementDbService;
            this.entitlementService = entitlementService;
            this.hubClientPlatformCommunicationOperations = hubClientPlatformCommunicationOperations;

            // Subscriptions start here, so events can reach the handlers as soon as construction
            // ends, even before any cache refresh.
            this.RegisterForEvents();
        }

        /// <summary>
        /// Matching ignores case: "success" becomes "SUCCESS" and maps to Installed. Null, blank or
        /// unknown text all map to NotInstalled.
        /// </summary>
        private static ApplicationInstallStatus MapWorkflowStepStatusToInstallStatus(string stepStatus)
        {
            if (string.IsNullOrWhiteSpace(stepStatus))
            {
                return ApplicationInstallStatus.NotInstalled;
            }

            return stepStatus.ToUpperInvariant() switch
            {
                // Map step status to your install status
                "INPROGRESS" => ApplicationInstallStatus.Installing,
                "COMPLETED" or "SUCCESS" => ApplicationInstallStatus.Installed,
                "FAILED" or "ERROR" => ApplicationInstallStatus.InstallFailed,
                "PENDING" => ApplicationInstallStatus.Waiting,
                "CANCELLED" => ApplicationInstallStatus.Cancelled,
                _ => ApplicationInstallStatus.NotInstalled,
            };
        }

        /// <summary>
        /// Merges database entitlements into the cache. New keys keep the database object itself.
        /// Existing keys keep the cached object, and only Status, InstallDate, Version and
        /// ShowInHistory are copied onto it, so fields such as DownloadProgress survive. Entries no
        /// longer in the database stay cached.
        /// </summary>
        public void RefreshEntitlements()
        {
            // Only include native entitlements
            var nativeEntitlements = this.entitlementDbService.GetAllEntitlements()
            .Where(e => e.Type == "NATIVE" && e.SubType != "THINAPP");

            int i = 0;
            foreach (var ent in nativeEntitlements)
            {
                this.logger.LogInformation("~!~ {I} - {Ent}", ++i, ent?.ToString() ?? "It was null!");
                // Null rows are logged above and then skipped, so the running count still includes
                // them.
                if (ent == null)
                {
                    continue;
                }

                // Uses the same key order as TryFindEntitlement: with PackageFamilyName "" and
                // VersionHash "h1" the key is "h1", and with both blank it is AppId.
                string cacheKey = string.IsNullOrWhiteSpace(ent.PackageFamilyName) ? ent.VersionHash : ent.PackageFamilyName;
                if (string.IsNullOrWhiteSpace(cacheKey))
                {
                    cacheKey = ent.AppId; // fallback to AppId
                }

                // Use the existing AddOrUpdate method
                this.updateEntitlementStatus.Wait();
                // The lock is taken and released for each item with a blocking Wait, so single
                // status updates can run between two items.
                try
                {
                    this.NativeEntitlements.AddOrUpdate(
                        cacheKey,
                        ent,  // add new if not exists
                        (key, oldValue) =>
                        {
                            // Update existing with new values
                            oldValue.Status = ent.Status;
                            oldValue.InstallDate = ent.InstallDate;
                            oldValue.Version = ent.Version;
                            oldValue.ShowInHistory = ent.ShowInHistory;
                            return oldValue;
                        });
                }
                finally
                {
                    this.updateEntitlementStatus.Release();
                }
            }
        }

        /// <summary>
        /// Goes through the Entitlement overload, so only a cached entitlement whose status really
        /// changes is persisted. The second argument to UpdateEntitlementsAsync is true here,
        /// unlike in the history removal path.
        /// </summary>
        public async Task UpdateApplicationStatus(Entitlement entitlement)
        {
            this.logger.LogDebug("Updating ApplicationStatus");
            Entitlement? entitlementUpdated = await this.FindAndUpdateEntitlementAsync(entitlement).ConfigureAwait(false);

            if (entitlementUpdated != null)
            {
                await this.entitlementService.UpdateEntitlementsAsync(new List<Entitlement> { entitlementUpdated }, true).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Hides matched entitlements from history. Entitlements that are not cached are ignored.
        /// The list is persisted with the flag false, even when nothing matched.
        /// </summary>
        public async Task RemoveEntitlementsFromHistoryAsync(IEnumerable<Entitlement> entitlements)
        {
            if (entitlements == null || !entitlements.Any())
            {
                return;
            }

            List<Entitlement> updatedList = new List<Entitlement>();

            // Lookups and the ShowInHistory change happen under the entitlement lock. Saving
            // happens after the lock is released, so a slow save does not block status updates.
            await this.updateEntitlementStatus.WaitAsync().ConfigureAwait(false);

            try
            {
                foreach (var entitlement in entitlements)
                {
                    if (TryFindEntitlement(entitlement, out var foundEntitlement))
                    {
                        foundEntitlement.ShowInHistory = false;
                        updatedList.Add(foundEntitlement);
                    }
                }
            }
            finally
            {
                this.updateEntitlementStatus.Release();
            }

            await this.entitlementService.UpdateEntitlementsAsync(updatedList, false).ConfigureAwait(false);
        }

        #region IDisposable Support

        private bool disposedValue = false;

        /// <summary>
        /// Safe to call more than once because of disposedValue. The messenger is unregistered
        /// first, so no new events start work on semaphores that are about to be disposed.
        /// </summary>
        public void Dispose(bool disposing)
        {
            if (!this.disposedValue)
            {
                if (disposing)
                {
                    this.messenger.UnregisterAll(this);
                    this.enrichEntitlements.Dispose();
                    this.updateEntitlementStatus.Dispose();
                }

                this.disposedValue = true;
            }
        }

        public void Dispose()
        {
            this.Dispose(disposing: true);
        }

        #endregion IDisposable Support

        private void RegisterForEvents()
        {
            // Both EnrichEntitlementStatusDataEvent and EntitlementDataRefreshedEvent start the
            // same full pass, and their payloads are ignored. The two status events each carry the
            // single report that gets applied.
            this.messenger.TryRegister<EntitlementStatusService, EnrichEntitlementStatusDataEvent>(this, async (obj, @event) => await this.EnrichEntitlementStatusAsync().ConfigureAwait(false));
            this.messenger
                .TryRegister<EntitlementStatusService, EntitlementDataRefreshedEvent>(this, async (obj, @event)
                    => await this.EnrichEntitlementStatusAsync().ConfigureAwait(false));
            this.messenger.TryRegister<EntitlementStatusService, ApplicationStatusCommunicationEvent>(this, async (obj, @event) => await this.OnApplicationStatusChanged(@event.Value).ConfigureAwait(false));
            this.messenger.TryRegister<EntitlementStatusService, ResourceStatusCommunicationEvent>(this, async (obj, @event) => await this.OnResourceStatusChanged(@event.Value).ConfigureAwait(false));
        }

        /// <summary>
        /// Runs the full pass: refresh the cache from the database, apply every install status and
        /// every workflow status, then persist the changes together with cached entries that got no
        /// report. Any exception is logged and not rethrown, and the enrichment lock is always
        /// released.
        /// </summary>
        private async Task EnrichEntitlementStatusAsync()
        {
            this.logger.LogInformation("~!~ Enrich Entitlement Status starting");
            await this.enrichEntitlements.WaitAsync().ConfigureAwait(false);

            try
            {
                // The refresh must come first, so that entitlements added to the database since
                // the last pass can be matched by the status lookups below.
                this.RefreshEntitlements();
                // Applications are enriched before workflows, and each call takes the entitlement
                // lock separately for each item.
                var enrichedApplications = await this.EnrichApplicationStatusAsync().ConfigureAwait(false);
                var enrichedWorkflows = await this.EnrichWorkflowAndScriptStatusAsync().ConfigureAwait(false);

                // Pull historical info into DB.
                var updatedEntitlements = new List<Entitlement>();

                //// Combine workflow and resources entitlements.
                updatedEntitlements.AddRange(enrichedApplications);
                updatedEntitlements.AddRange(enrichedWorkflows);

                // Check for entitlement missing a report status
                updatedEntitlements.AddRange(this.NativeEntitlements.Values
                    .Where(x =>
                        !string.IsNullOrEmpty(x.WorkflowType) &&
                        !enrichedWorkflows.Any(e => e.AppId == x.AppId)));

                // Add missing ones
                updatedEntitlements.AddRange(this.NativeEntitlements.Values
                    .Where(x =>
                        x.ShowInHistory &&
                        !enrichedApplications.Any(e => e.AppId == x.AppId)));

                // The two extra selections above can add an entitlement that is already in the
                // list. For example, a workflow entitlement enriched with ShowInHistory true is
                // not in enrichedApplications, so it is added again. The list is sent only when at
                // least one entry exists.
                if (updatedEntitlements.Count > 0)
                {
                    this.logger.LogInformation("Update entitlement status");
                    await this.entitlementService.UpdateEntitlementsAsync(updatedEntitlements, true).ConfigureAwait(false);
                }
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, nameof(this.EnrichEntitlementStatusAsync));
            }
            finally
            {
                this.enrichEntitlements.Release();
            }
        }

        /// <summary>
        /// Applies each installation progress record through the install status overload and keeps
        /// those that changed. If a call throws, the records collected so far are still returned.
        /// </summary>
        private async Task<IEnumerable<Entitlement>> EnrichApplicationStatusAsync()
        {
            var enrichedEntitlements = new List<Entitlement>();

            try
            {
                // GetAll is awaited before any lock is taken, so the query does not block other
                // updates.
                var applications = await this.applicationInstallationService.GetAll().ConfigureAwait(false);
                foreach (var progress in applications)
                {
                    var enrichedEntitlement = await this.FindAndUpdateEntitlementAsync(progress).ConfigureAwait(false);
                    if (enrichedEntitlement != null)
                    {
                        enrichedEntitlements.Add(enrichedEntitlement);
                    }
                }
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, nameof(this.EnrichApplicationStatusAsync));
            }

            return enrichedEntitlements;
        }

        /// <summary>
        /// Requests all hub audit records from the client platform and applies only records without
        /// a step status. Their lookup key therefore always comes from WorkflowStatus.WorkflowUuid.
        /// Failures are logged, and the records collected so far are returned.
        /// </summary>
        private async Task<IEnumerable<Entitlement>> EnrichWorkflowAndScriptStatusAsync()
        {
            var enrichedEntitlements = new List<Entitlement>();

            try
            {
                this.logger.LogInformation("Getting consolidated workflow status request.");
                var queryResult = await this.hubClientPlatformCommunicationOperations
                    .SendMessageAsync<List<HubAudit>>().ConfigureAwait(false);

                foreach (var entitlementStatus in queryResult)
                {
                    // Null records and records that carry a step status are skipped in this bulk
                    // pass; single step status reports still arrive through
                    // OnResourceStatusChanged.
                    if (entitlementStatus != null && entitlementStatus.WorkflowStepStatus == null)
                    {
                        var enrichedEntitlement = await this.FindAndUpdateEntitlementAsync(entitlementStatus)
                            .ConfigureAwait(false);
                        if (enrichedEntitlement != null)
                        {
                            enrichedEntitlements.Add(enrichedEntitlement);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, nameof(this.EnrichWorkflowAndScriptStatusAsync));
            }

            return enrichedEntitlements;
        }

        /// <summary>
        /// Applies one live install status event and persists the entitlement only when the status
        /// was accepted as new and changed.
        /// </summary>
        private async Task OnApplicationStatusChanged(ApplicationInstallationStatus applicationStatus)
        {
            this.logger.LogInformation("OnApplicationStatusChanged:: {Status}", applicationStatus);
            Entitlement? entitlement = await this.FindAndUpdateEntitlementAsync(applicationStatus).ConfigureAwait(false);

            if (entitlement != null)
            {
                await this.entitlementService.UpdateEntitlementsAsync(new List<Entitlement> { entitlement }, true).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Applies one audit event. Unlike install status, the audit overload has no change check,
        /// so every matched entitlement is persisted again.
        /// </summary>
        private async Task OnResourceStatusChanged(HubAudit auditData)
        {
            this.logger.LogInformation("OnResourceStatusChanged:: {AuditData}", auditData);
            Entitlement? entitlement = await this.FindAndUpdateEntitlementAsync(auditData).ConfigureAwait(false);

            if (entitlement != null)
            {
                await this.entitlementService.UpdateEntitlementsAsync(new List<Entitlement> { entitlement }, true).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Accepts a report only when it is not NotInstalled and not stale, and when it changes the
        /// status or is a Downloading report with new positive progress. Example: the cache holds
        /// Downloading at 40; Downloading at 55 is accepted, while Downloading at 0 or at 40 is
        /// not.
        /// </summary>
        private bool HasApplicationStatusChanged(ApplicationInstallationStatus applicationStatus, Entitlement entitlement)
        {
            return applicationStatus.Status != ApplicationInstallStatus.NotInstalled
                && !this.IsOldStatus(applicationStatus)
                && (applicationStatus.Status != entitlement.Status
                    || (applicationStatus.Status == ApplicationInstallStatus.Downloading
                        && entitlement.DownloadProgress != applicationStatus.Progress
                        && applicationStatus.Progress > 0));
        }

        /// <summary>
        /// A NotInstalled status from the caller never overwrites the cache, and the same status
        /// again is not counted as a change.
        /// </summary>
        private bool HasApplicationStatusChanged(Entitlement entitlement, Entitlement entitlementToUpdate)
        {
            return entitlement.Status != ApplicationInstallStatus.NotInstalled
                && entitlement.Status != entitlementToUpdate.Status;
        }

        /// <summary>
        /// Tries FamilyNameOrId first, then FullNameOrId2. On an accepted change it copies the
        /// report's fields onto the cached object and records its SequenceId. Otherwise it returns
        /// null.
        /// </summary>
        private async Task<Entitlement?> FindAndUpdateEntitlementAsync(ApplicationInstallationStatus applicationStatus)
        {
            await this.updateEntitlementStatus.WaitAsync().ConfigureAwait(false);
            try
            {
                if (this.NativeEntitlements.TryGetValue(applicationStatus.FamilyNameOrId, out var foundEntitlement)
                   || this.NativeEntitlements.TryGetValue(applicationStatus.FullNameOrId2, out foundEntitlement))
                {
                    if (this.HasApplicationStatusChanged(applicationStatus, foundEntitlement))
                    {
                        foundEntitlement.Status = applicationStatus.Status;
                        foundEntitlement.InstallDate = applicationStatus.InstallDate;
                        foundEntitlement.Version = applicationStatus.Version;
                        // Progress is cast to int for DownloadProgress.
                        foundEntitlement.DownloadProgress = (int)applicationStatus.Progress;
                        foundEntitlement.HideNotification = applicationStatus.HideNotification;
                        foundEntitlement.UserInstalled = applicationStatus.UserInstalled;
                        foundEntitlement.AssumeManaged = applicationStatus.AssumeManaged;
                        foundEntitlement.ShowInHistory = ExtensionHelper.Completed(foundEntitlement.Status);
                        // The sequence id is recorded only after an accepted change, so rejected
                        // or stale reports never move the ordering forward.
                        this.RecordLatestStatusTimeStamp(applicationStatus);
                        return foundEntitlement;
                    }
                }
            }
            finally
            {
                this.updateEntitlementStatus.Release();
            }

            return null;
        }

        /// <summary>
        /// Finds a workflow entitlement by a key built from the workflow UUID. If one is found, it
        /// sets status, install date and history flag from the audit record without checking
        /// whether they changed. Errors inside the lock are logged, and the method returns null.
        /// </summary>
        private async Task<Entitlement?> FindAndUpdateEntitlementAsync(HubAudit auditData)
        {
            // The step status UUID wins over the workflow status UUID. For UUID "w1" the key is
            // "MDM-w1-Native-WORKFLOWS".
            var entitlementLookUpId = $"MDM-{auditData?.WorkflowStepStatus?.WorkflowUuid ?? auditData?.WorkflowStatus?.WorkflowUuid}-Native-WORKFLOWS";

            this.logger.LogInformation("EntitlementLookUpId: {EntitlementLookUpId}", entitlementLookUpId);

            await this.updateEntitlementStatus.WaitAsync().ConfigureAwait(false);

            try
            {
                if (this.NativeEntitlements.TryGetValue(entitlementLookUpId, out var foundEntitlement))
                {
                    // The return value of TryParse is ignored. If the time cannot be parsed,
                    // modifiedTime holds default(DateTimeOffset), and that value is stored as
                    // InstallDate. A time without an offset is read as UTC.
                    DateTimeOffset.TryParse(
                        auditData?.WorkflowStepStatus?.ModifiedTime ?? auditData?.WorkflowStatus?.ModifiedTime,
                        CultureInfo.InvariantCulture,
                        DateTimeStyles.AssumeUniversal,
                        out var modifiedTime);

                    // The step status text wins over the workflow status text, and both go through
                    // the case-insensitive mapping.
                    foundEntitlement.Status = MapWorkflowStepStatusToInstallStatus(auditData?.WorkflowStepStatus?.StepStatus ??
                        auditData?.WorkflowStatus?.WorkflowStatus_);
                    foundEntitlement.InstallDate = modifiedTime;
                    foundEntitlement.HideNotification = false;
                    foundEntitlement.ShowInHistory = ExtensionHelper.Completed(foundEntitlement.Status);

                    return foundEntitlement;
                }
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Error in FindAndUpdateEntitlementAsync");
            }
            finally
            {
                this.updateEntitlementStatus.Release();
            }

            return null;
        }

        /// <summary>
        /// Applies a caller-supplied entitlement's status to the matching cached entitlement only
        /// when the status changes and is not NotInstalled. The history flag is set from the new
        /// status, and the cached object is returned.
        /// </summary>
        private async Task<Entitlement?> FindAndUpdateEntitlementAsync(Entitlement entitlement)
        {
            await this.updateEntitlementStatus.WaitAsync().ConfigureAwait(false);
            try
            {
                if (this.TryFindEntitlement(entitlement, out var foundEntitlement)
                    && this.HasApplicationStatusChanged(entitlement, foundEntitlement))
                {
                    foundEntitlement.Status = entitlement.Status;
                    foundEntitlement.ShowInHistory = ExtensionHelper.Completed(entitlement.Status);
                    return foundEntitlement;
                }
            }
            finally
            {
                this.updateEntitlementStatus.Release();
            }

            return null;
        }

        /// <summary>
        /// Must be called while holding the entitlement lock. Its key order matches
        /// RefreshEntitlements, except that an empty VersionHash, not a whitespace-only one, is
        /// what falls back to AppId.
        /// </summary>
        private bool TryFindEntitlement(Entitlement entitlement, out Entitlement foundEntitlement)
        {
            string cacheKey = string.IsNullOrWhiteSpace(entitlement.PackageFamilyName) ? entitlement.VersionHash : entitlement.PackageFamilyName;
            if (string.IsNullOrEmpty(cacheKey))
            {
                cacheKey = entitlement.AppId;
            }

            return this.NativeEntitlements.TryGetValue(cacheKey, out foundEntitlement);
        }

        /// <summary>
        /// Adds or replaces the entry, so the latest accepted SequenceId always wins, whatever its
        /// order relative to the previous one.
        /// </summary>
        private void RecordLatestStatusTimeStamp(ApplicationInstallationStatus applicationStatus)
        {
            var hashCode = applicationStatus.GetHashCode();
            if (!this.LatestStatusList.TryAdd(hashCode, applicationStatus.SequenceId))
            {
                this.LatestStatusList[hashCode] = applicationStatus.SequenceId;
            }
        }

        /// <summary>
        /// Reads LatestStatusList without taking any lock itself; it is only reached through
        /// HasApplicationStatusChanged while the entitlement lock is held.
        /// </summary>
        private bool IsOldStatus(ApplicationInstallationStatus applicationStatus)
        {
            var hashCode = applicationStatus.GetHashCode();

            // Treats the update as stale when a sequence id was already recorded for this hash
            // and, after ordering the two ids, the incoming one is not the larger. The order comes
            // from OrderBy's default string comparer; the agent's ids (ObjectId) are always 24
            // lowercase hex digits, time first, so no id is shorter. A null incoming SequenceId
            // is never skipped. An equal id is not skipped, because the larger of the pair then
            // equals the incoming one.
            var skipStatus = applicationStatus.SequenceId != null &&
                this.LatestStatusList.ContainsKey(hashCode) &&
                new List<string>() { this.LatestStatusList[hashCode], applicationStatus.SequenceId }
                    .OrderBy(x => x)
                    .ToArray()[1] != applicationStatus.SequenceId;

            // Example: with "b" recorded and "a" incoming, the sorted pair is ["a", "b"], and
            // element 1 is "b", which differs from "a", so the report is skipped.
            if (skipStatus)
            {
                this.logger.LogInformation("Skipping {SequenceId}.", applicationStatus.SequenceId);
            }

            return skipStatus;
        }
    }
}
