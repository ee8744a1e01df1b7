/*
 * Shows the hub UI and runs a sync as awaitable tasks, plus four methods matching the EventHandler
 * signature so they attach directly to UI events.
 */
using System;
using System.Threading.Tasks;

namespace EvviNo.Hub.Win32Agent.UserProcess.Business;

public interface INotifyEventManager
{
    Task ShowHubUiAsync();
    Task PerformHubSyncAsync();
    void Enroll_Click(object? sender, EventArgs e);
    void SyncNow_Click(object? sender, EventArgs e);
    void ExtractHubLogs_Click(object? sender, EventArgs e);
    void HubStatusReport_Click(object? sender, EventArgs e);
}
