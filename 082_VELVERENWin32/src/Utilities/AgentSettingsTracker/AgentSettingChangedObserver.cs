/*
 * Computes which agent settings were added, removed or updated between two snapshots and passes
 * that delta to every registered handler. One process-wide instance is created lazily on first
 * access. Handlers are collected in a concurrent bag. ProcessAgentSettingChangedAsync holds a
 * one-slot semaphore, so snapshots are processed one at a time, while the handlers for a snapshot
 * run concurrently. Exceptions from the delta or from handlers are logged, not thrown, and the
 * semaphore is released in a finally block.
 */
using Core.Model;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using EvviNo.Hub.Logging;

namespace VELVEREN.Win32.Utilities.AgentSettingsTracker;

public class AgentSettingChangedObserver
{
    /// <summary>
    /// Lazy instanciation for the singleton pattern //
    /// </summary>
    private static readonly Lazy<AgentSettingChangedObserver> Lazy = new Lazy<AgentSettingChangedObserver>(() => new AgentSettingChangedObserver(Log.CreateLogger<AgentSettingChangedObserver>()));

    private readonly ILogger<AgentSettingChangedObserver> logger;

    /// <summary>
    /// The bag gives thread-safe adds; AddAgentSettingChangedHandler screens duplicates before
    /// adding.
    /// </summary>
    private readonly ConcurrentBag<IAgentSettingsChangedHandler> agentSettingChangedHandlers = [];

    /// <summary>
    /// Initial and maximum count of 1 makes it an async mutex around processing.
    /// </summary>
    private readonly SemaphoreSlim lockObject = new SemaphoreSlim(1, 1);

    private AgentSettingChangedObserver(ILogger<AgentSettingChangedObserver> logger)
    {
        this.logger = logger;
    }

    /// <summary>
    /// Gets the singleton instance of the <see cref="AgentSettingChangedObserver"/> instance for the entire application use.
    /// </summary>
    public static AgentSettingChangedObserver Instance => Lazy.Value;

    public async Task ProcessAgentSettingChangedAsync(AgentSettingsSnapShot agentSettingsSnapShot)
    {
        await lockObject.WaitAsync().ConfigureAwait(false);
        try
        {
            IEnumerable<AgentSettingsChangedArgs> changeDelta = GetAgentSettingChangedDelta(agentSettingsSnapShot.OldAgentSettings, agentSettingsSnapShot.NewAgentSettings);

            // GetAgentSettingChangedDelta returns a list, possibly empty; an empty delta skips
            // calling handlers.
            if (changeDelta?.Any() == true)
            {
                // ToList snapshots the bag, so handlers added after this point are not called for
                // this snapshot; all handlers start together and WhenAll awaits them.
                await Task.WhenAll(agentSettingChangedHandlers.ToList().Select(handler =>
                {
                    return handler.HandleAsync(changeDelta);
                })).ConfigureAwait(false);
            }
        }
        catch (Exception ex)
        {
            // An exception from the delta or any handler ends up here and is not rethrown to the
            // caller.
            logger.LogError("{Exception}", ex);
        }
        finally
        {
            lockObject.Release();
        }
    }

    /// <summary>
    /// Supports the addition of new component which subscribe/observe for changes to agent settings
    /// </summary>
    /// <param name="handler"></param>
    public void AddAgentSettingChangedHandler(IAgentSettingsChangedHandler handler)
    {
        // A handler already present by equality is not added again, so it is called once per
        // snapshot.
        if (agentSettingChangedHandlers is not null && !agentSettingChangedHandlers.Contains(handler))
        {
            agentSettingChangedHandlers.Add(handler);
        }
    }

    /// <summary>
    /// Keys and values compare case-insensitively. Example: old {A=1, B=2} and new {a=1, B=3, C=4}
    /// give Update B from 2 to 3 and Add C; A matches a with an equal value, so nothing is reported
    /// for it.
    /// </summary>
    public IEnumerable<AgentSettingsChangedArgs> GetAgentSettingChangedDelta(IEnumerable<AgentSettingModel> oldAgentSettings, IEnumerable<AgentSettingModel> updatedAgentSettings)
    {
        var agentSettingsChanged = new List<AgentSettingsChangedArgs>();
        try
        {
            if (oldAgentSettings != null)
            {
                foreach (var oldSetting in oldAgentSettings)
                {
                    // A null new list makes every old setting a Remove, with an empty new value.
                    var newSetting = updatedAgentSettings?.FirstOrDefault(obj => string.Compare(obj.Key, oldSetting.Key, StringComparison.OrdinalIgnoreCase) == 0);

                    if (newSetting is null)
                    {
                        agentSettingsChanged.Add(new AgentSettingsChangedArgs(oldSetting.Key, oldSetting.Value, string.Empty, AgentSettingsChangedArgs.AgentSettingsAction.Remove));
                    }

                    // Because values also ignore case, "True" changing to "true" is not an update.
                    if (newSetting is not null && string.Compare(oldSetting.Value, newSetting.Value, StringComparison.OrdinalIgnoreCase) != 0)
                    {
                        agentSettingsChanged.Add(new AgentSettingsChangedArgs(oldSetting.Key, oldSetting.Value, newSetting.Value, AgentSettingsChangedArgs.AgentSettingsAction.Update));
                    }
                }
            }

            if (updatedAgentSettings != null)
            {
                foreach (var newSetting in updatedAgentSettings)
                {
                    // A null old list makes every new setting an Add, with an empty old value.
                    if (oldAgentSettings is null || !oldAgentSettings.Any(obj => string.Compare(obj.Key, newSetting.Key, StringComparison.OrdinalIgnoreCase) == 0))
                    {
                        agentSettingsChanged.Add(new AgentSettingsChangedArgs(newSetting.Key, string.Empty, newSetting.Value, AgentSettingsChangedArgs.AgentSettingsAction.Add));
                    }
                }
            }
        }
        catch (Exception ex)
        {
            // Changes collected before the exception are still returned.
            logger.LogError("{Exception}", ex);
        }

        return agentSettingsChanged;
    }
}
