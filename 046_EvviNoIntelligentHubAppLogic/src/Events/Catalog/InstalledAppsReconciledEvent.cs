using Microsoft.Toolkit.Mvvm.Messaging.Messages;

namespace EvviNo.IntelligentHub.App.Logic.Events.Catalog;

/// <summary>
/// Installed Apps Reconciled Event.
/// </summary>
public class InstalledAppsReconciledEvent : ValueChangedMessage<bool>
{
    /// <summary>
    /// Initializes a new instance of the <see cref="InstalledAppsReconciledEvent"/> class.
    /// </summary>
    public InstalledAppsReconciledEvent()
        : base(true)
    {
    }
}
