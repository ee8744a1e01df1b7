/*
 * Keeps profile schedule entries in a process-local concurrent dictionary keyed by string, and
 * exposes its keys and its key/value pairs for enumeration. Removal is by workflow UUID and,
 * optionally, step name. To match entries it deserializes each stored body as a ProfileSchedule,
 * gathers the matching keys in one pass and removes them in a second.
 */
namespace EvviNo.Hub.Win32Agent.Workflow.ProfileProvider;

using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using EvviNo.Hub.Win32Agent.Workflow.Scheduler;

/// <summary>
///  This class is for saving profile schedule event in in-memory.
/// </summary>
public class InMemoryProfileScheduleEventStore : IInMemoryProfileScheduleEventStore
{
    private readonly ILogger<InMemoryProfileScheduleEventStore> logger;
    private readonly ConcurrentDictionary<string, ScheduleWrapper> data = new ();

    /// <summary>
    /// Initializes a new instance of the <see cref="InMemoryProfileScheduleEventStore"/> class.
    /// </summary>
    /// <param name="logger">the logger.</param>
    public InMemoryProfileScheduleEventStore(ILogger<InMemoryProfileScheduleEventStore> logger)
    {
        this.logger = logger;
    }

    /// <inheritdoc/>
    public IEnumerable<string> Keys => data.Keys;

    /// <inheritdoc/>
    public void AddProfileSchedule(string key, ScheduleWrapper scheduleWrapper)
    {
        // The first entry added for a key wins. A duplicate key leaves the stored wrapper
        // untouched, and the false result from TryAdd is discarded.
        data.TryAdd(key, scheduleWrapper);
    }

    /// <inheritdoc/>
    public IEnumerator<KeyValuePair<string, ScheduleWrapper>> GetEnumerator()
    {
        return data.GetEnumerator();
    }

    /// <inheritdoc/>
    public void Remove(Guid workflowUuid, string stepName)
    {
        try
        {
            var keysToRemove = new List<string>();

            foreach (var kven in data)
            {
                var profileSchedule = JsonConvert.DeserializeObject<ProfileSchedule>(kven.Value.Body)!;
                // An empty or whitespace step name matches every step of the workflow. Otherwise
                // the step names are compared ordinally, ignoring case.
                bool stepNameMatches = string.IsNullOrWhiteSpace(stepName) || profileSchedule.StepName.Equals(stepName, StringComparison.OrdinalIgnoreCase);

                if (stepNameMatches && profileSchedule.WorkflowUuid.Equals(workflowUuid))
                {
                    keysToRemove.Add(kven.Key);
                }
            }

            foreach (var key in keysToRemove)
            {
                // TryRemove returns false if another caller removed the key first, so only
                // removals made here are logged.
                if (data.TryRemove(key, out _))
                {
                    logger.LogDebug("Removing {key} for already installed profile from store", key);
                }
            }
        }
        catch (Exception ex)
        {
            // Any exception, including a body that fails to deserialize, ends the whole removal
            // and is only logged. A failure during the first loop leaves every entry in place.
            var stepMsg = !string.IsNullOrWhiteSpace(stepName) ? "with step name " + stepName : string.Empty;
            this.logger.LogError(ex, "Failed to remove profile schedule of workflow {WorkflowUuid} {StepNameMsg}", workflowUuid, stepMsg);
        }
    }

    /// <inheritdoc />
    IEnumerator IEnumerable.GetEnumerator()
    {
        return data.GetEnumerator();
    }
}
