using Microsoft.Toolkit.Mvvm.Messaging.Messages;

namespace EvviNo.IntelligentHub.App.Logic.Events.Catalog;

/// <summary>
/// Entitlement Data Refreshed event; Notifies all subscribers when data reloads.
/// </summary>
public class EntitlementDataRefreshedEvent : ValueChangedMessage<bool>
{
    /// <summary>
    /// Initializes a new instance of the <see cref="EntitlementDataRefreshedEvent"/> class.
    /// Fires when the data refreshes.
    /// </summary>
    public EntitlementDataRefreshedEvent()
        : base(true)
    {
    }
}
