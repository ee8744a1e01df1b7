using Microsoft.Toolkit.Mvvm.Messaging.Messages;

namespace EvviNo.IntelligentHub.App.Logic.Events.Catalog;

/// <summary>
/// Reconcile Installed Apps Event.
/// </summary>
public class ReconcileInstalledAppsEvent : ValueChangedMessage<bool>
{
    /// <summary>
    /// Initializes a new instance of the <see cref="ReconcileInstalledAppsEvent"/> class.
    /// </summary>
    public ReconcileInstalledAppsEvent()
        : base(true)
    {
    }
}
