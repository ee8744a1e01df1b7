/*
 * Keeps an in-memory, process-wide record of tracked application schedules, grouped by lowercased
 * product code and keyed within each group by a lowercased "{workflowUuid}-{stepName}" string.
 * AddForTracking validates a schedule and stores it, the check methods answer lookups by product
 * code and schedule key, and GetTrackingDetailsAsync hands out a copied snapshot. Workflow
 * schedule deletion events remove one step's key, or every key of a workflow when no step name is
 * given, and drop a product code once its inner map becomes empty. Because the map is static,
 * every instance reads and writes the same state.
 */
namespace EvviNo.Hub.Win32Agent.Workflow.EventHandlers.Application
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;

    using VELVEREN.Win32.Utilities.Extensions;

    using Microsoft.Extensions.Logging;

    using EvviNo.Hub.Win32Agent.Workflow.ApplicationProvider;
    using EvviNo.Hub.Win32Agent.Workflow.EventHandlers.Workflow.Subscribers;

    public class ApplicationTrackingManager : IApplicationTrackingManager, IWorkflowScheduleDeletedEventSubscriber
    {
        /// <summary>
        /// Static, so shared by all instances; the outer key is the lowercased product code, the
        /// inner key is the lowercased schedule key, and the value is the last schedule stored for
        /// that pair. Concurrent maps let adds, lookups and removals from different threads
        /// interleave without locking.
        /// </summary>
        private static ConcurrentDictionary<string, ConcurrentDictionary<string, BaseApplicationSchedule>> trackingDictionary
            = new ConcurrentDictionary<string, ConcurrentDictionary<string, BaseApplicationSchedule>>();

        private readonly ILogger<ApplicationTrackingManager> logger;

        /// <summary>
        /// Guids format in lowercase hyphenated form, so workflow
        /// 3f2a6c1e-0d4b-4e8a-9c7f-12ab34cd56ef with step "Install" gives
        /// "3f2a6c1e-0d4b-4e8a-9c7f-12ab34cd56ef-Install", lowercased by callers to "...-install".
        /// </summary>
        private readonly string appScheduleKeyFormat = "{0}-{1}";

        public ApplicationTrackingManager(ILogger<ApplicationTrackingManager> logger)
        {
            this.logger = logger;
        }

        /// <summary>
        /// A null schedule throws, but a blank product code, empty workflow Guid or blank step name
        /// is only logged and answered with false, storing nothing; true means the schedule was
        /// stored, and storage failures are logged and rethrown.
        /// </summary>
        public bool AddForTracking(BaseApplicationSchedule schedule)
        {
            if (schedule == null)
            {
                throw new ArgumentNullException(nameof(schedule));
            }

            if (string.IsNullOrWhiteSpace(schedule.ProductCode))
            {
                this.logger.LogError("Workflow step not added for tracking, received empty product code in schedule.");
                return false;
            }

            if (Guid.Empty.Equals(schedule.WorkflowUuid))
            {
                this.logger.LogError("Workflow step not added for tracking, received empty workflow identifier in schedule.");
                return false;
            }

            if (string.IsNullOrWhiteSpace(schedule.StepName))
            {
                this.logger.LogError("Workflow step not added for tracking, received null or empty step name in schedule.");
                return false;
            }

            try
            {
                this.logger.LogDebug("Received schedule for tracking. WorkflowUuid:{WorkflowUuid}, StepName:{StepName}, PackageIdentifier:{PackageIdentifier}, Version:{Version} ", schedule.WorkflowUuid, schedule.StepName, schedule.PackageIdentifier, schedule.Version);
                var appScheduleKey = string.Format(this.appScheduleKeyFormat, schedule.WorkflowUuid, schedule.StepName).ToLowerInvariant();
                var productCode = schedule.ProductCode.ToLowerInvariant();
                // Product code and key are lowercased before storage so later lookups match
                // whatever casing callers use.
                this.AddToTracking(schedule, productCode, appScheduleKey);
                return true;
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Error while adding to tracing list. WorkflowUuid:{WorkflowUuid}, StepName:{StepName}, PackageIdentifier:{PackageIdentifier}, Version:{Version} ", schedule.WorkflowUuid, schedule.StepName, schedule.PackageIdentifier, schedule.Version);
                throw;
            }
        }

        /// <summary>
        /// The snapshot is built on a thread-pool thread; the outer and inner dictionaries are new
        /// copies, but the schedule objects inside are the same instances held in tracking.
        /// </summary>
        public async Task<IReadOnlyDictionary<string, IReadOnlyDictionary<string, BaseApplicationSchedule>>> GetTrackingDetailsAsync()
        {
            try
            {
                // ToDictionary is used here, this is to avoid lazy iteration on collection being iterated in serialization
                // When copied and iterated, any changes in collection over which this loop is executed will not cause
                // InvalidOperationException
                // Reference https://stackoverflow.com/a/34056958
                return await Task.Run(() => trackingDictionary.ToDictionary(
                  outerPair => outerPair.Key,
                  outerPair => (IReadOnlyDictionary<string, BaseApplicationSchedule>)outerPair.Value.ToDictionary(
                    innerPair => innerPair.Key,
                    innerPair => innerPair.Value)));
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Error while getting tracking details.");
                throw;
            }
        }

        /// <summary>
        /// Validate if the product code exists in the tracking list or not.
        /// </summary>
        /// <param name="productCode">Product code.</param>
        /// <returns><c>true</c> if product code is already part of tracking list else <c>false</c>.</returns>
        public bool CheckProductCodeExists(string productCode)
        {
            // Lowercases the argument to match stored keys; a null productCode throws when
            // ToLowerInvariant is called on it.
            return trackingDictionary.ContainsKey(productCode.ToLowerInvariant());
        }

        public bool CheckIfAppScheduleExists(string productCode, string appScheduleKey)
        {
            if (!this.CheckProductCodeExists(productCode))
            {
                return false;
            }

            // Another thread can remove the entry between the existence check and this lookup,
            // leaving the out value null, which the IsNullOrEmpty guard turns into false.
            trackingDictionary.TryGetValue(productCode.ToLowerInvariant(), out var applicationSchedulesDictionary);
            return !applicationSchedulesDictionary.IsNullOrEmpty() && applicationSchedulesDictionary.ContainsKey(appScheduleKey.ToLowerInvariant());
        }

        /// <summary>
        /// Handler method for workflow schedule deleted
        /// </summary>
        /// <param name="workflowUuid"> Worklflow Uuid</param>
        /// <param name="stepName"> Workflow Step name</param>
        /// <returns>A completed task.</returns>
        public Task HandleWorkflowScheduleDeletedEventAsync(Guid workflowUuid, string stepName = null)
        {
            // Remove All workflow step from Tracking if StepName not provided.
            if (string.IsNullOrEmpty(stepName))
            {
                this.RemoveAllWorkflowStepsFromTracking(workflowUuid);
                // Removal has already finished synchronously when the completed task is returned.
                return Task.CompletedTask;
            }

            this.RemoveWorkflowStepFromTracking(workflowUuid, stepName);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Remove workflow step from the tracking list.
        /// </summary>
        /// <param name="workflowUuid">Workflow Uuid</param>
        /// <param name="stepName">Workflow Step Name</param>
        private void RemoveWorkflowStepFromTracking(Guid workflowUuid, string stepName)
        {
            // Only the workflow Guid is checked here; through the event handler the step name is
            // already non-empty.
            if (workflowUuid.Equals(Guid.Empty))
            {
                this.logger.LogWarning("No action taken, Received empty workflow uuid to remove from tracking.");
                return;
            }

            this.logger.LogDebug("Received event to remove workflow step from tracking. WorkfowUuid: {WorkflowUuid}, StepName: {StepName}", workflowUuid, stepName);

            // The tracking list is keyed by ProductCode, which is not known here, so every
            // ProductCode entry is searched for the schedule key ({WorkflowUuid}-{StepName}).
            var appProductCodes = trackingDictionary.Keys;
            var appScheduleKey = string.Format(this.appScheduleKeyFormat, workflowUuid, stepName).ToLowerInvariant();
            foreach (var productCode in appProductCodes)
            {
                trackingDictionary.TryGetValue(productCode, out var applicationSchedulesDictionary);

                // TryRemove succeeds only in the product code holding the key, and the loop then
                // stops, so if the same key were stored under several product codes only the first
                // one found is cleared.
                if (!applicationSchedulesDictionary.IsNullOrEmpty() && applicationSchedulesDictionary.TryRemove(appScheduleKey, out _))
                {
                    this.logger.LogDebug("Removed appScheduleKey:{AppScheduleKey} from tracking list", appScheduleKey);

                    // If nothing is tracked for the ProductCode, remove the ProductCode
                    // A ProductCode can have multiple AppScheduleKeys associated
                    if (!applicationSchedulesDictionary.IsEmpty)
                    {
                        break;
                    }

                    // Dropping the emptied inner map keeps CheckProductCodeExists from reporting
                    // product codes with nothing tracked.
                    trackingDictionary.TryRemove(productCode, out _);
                    this.logger.LogDebug("Product code does not have any schedules, removed product code:{ProductCode} from tracking list", productCode);
                    break;
                }
            }
        }

        /// <summary>
        /// Remove all the tracked steps associated with the workflow uuid
        /// </summary>
        /// <param name="workflowUuid">Workflow Uuid</param>
        private void RemoveAllWorkflowStepsFromTracking(Guid workflowUuid)
        {
            this.logger.LogDebug("Received event to remove all steps from tracking for Workflow Uuid: {WorkfloUuid}", workflowUuid);
            // The query is lazy, so it reruns against live tracking contents at each use below:
            // the emptiness check, each Any and each inner foreach. It matches keys that start
            // with the lowercased workflow Guid, such as both "<guid>-install" and
            // "<guid>-configure".
            var keys = trackingDictionary.Values.SelectMany(o => o.Keys).Where(keys => keys.StartsWith(workflowUuid.ToString().ToLowerInvariant()));

            if (keys.IsNullOrEmpty())
            {
                this.logger.LogWarning("Workflow does not have any steps tracked for progress. WorkflowUuid: {WorkflowUuid}", workflowUuid);
                return;
            }

            var appProductCodes = trackingDictionary.Keys;
            foreach (var productCode in appProductCodes)
            {
                trackingDictionary.TryGetValue(productCode, out var applicationSchedulesDictionary);

                // Every matching key from all product codes is tried against this inner map;
                // TryRemove just returns false for keys it does not hold, and the product code is
                // dropped as soon as its map becomes empty.
                if (!applicationSchedulesDictionary.IsNullOrEmpty() && keys.Any(o => applicationSchedulesDictionary.ContainsKey(o)))
                {
                    foreach (var appScheduleKey in keys)
                    {
                        applicationSchedulesDictionary.TryRemove(appScheduleKey, out _);

                        if (applicationSchedulesDictionary.IsEmpty)
                        {
                            trackingDictionary.TryRemove(productCode, out _);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Add schedule to the tracking list against productCode.
        /// </summary>
        /// <param name="schedule">Application schedule object.</param>
        /// <param name="productCode">Product code.</param>
        /// <param name="appScheduleKey">Application schedule key.</param>
        private void AddToTracking(BaseApplicationSchedule schedule, string productCode, string appScheduleKey)
        {
            // Callers pass a code that AddForTracking has already lowercased.
            var productCodeInLowerCase = productCode.ToLower();

            // GetOrAdd creates an inner map only for a new product code (its factory can run more
            // than once under contention, so the log line may repeat); AddOrUpdate then stores the
            // schedule, replacing any earlier schedule with the same key.
            trackingDictionary.GetOrAdd(
                    productCodeInLowerCase,
                    appProductCode =>
                    {
                        this.logger.LogDebug("Added product code:{ProductCode} to tracking list", appProductCode);
                        return new ConcurrentDictionary<string, BaseApplicationSchedule>();
                    })
                .AddOrUpdate(appScheduleKey, _ => schedule, (_, _) => schedule);
            this.logger.LogDebug("Added appScheduleKey:{AppScheduleKey} to tracking list", appScheduleKey);
        }
    }
}
