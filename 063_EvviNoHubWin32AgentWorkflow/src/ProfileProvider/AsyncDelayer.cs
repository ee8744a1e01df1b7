/*
 * Gives an asynchronous wait of the requested length by returning the task from Task.Delay behind
 * an interface.
 */
namespace EvviNo.Hub.Win32Agent.Workflow.ProfileProvider;

using System;
using System.Threading.Tasks;

/// <inheritdoc />
public class AsyncDelayer : IAsyncDelayer
{
    /// <inheritdoc/>
    public Task DelayAsync(TimeSpan timeSpan)
    {
        return Task.Delay(timeSpan);
    }
}
