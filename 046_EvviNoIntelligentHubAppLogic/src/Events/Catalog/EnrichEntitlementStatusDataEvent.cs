using Microsoft.Toolkit.Mvvm.Messaging.Messages;

namespace EvviNo.IntelligentHub.App.Logic.Events.Catalog;

/// <summary>
/// Enrich Entitlement Status Data Event.
/// </summary>
public class EnrichEntitlementStatusDataEvent : ValueChangedMessage<bool>
{
    /// <summary>
    /// Initializes a new instance of the <see cref="EnrichEntitlementStatusDataEvent"/> class.
    /// Fires when the data refreshes.
    /// </summary>
    public EnrichEntitlementStatusDataEvent()
        : base(true)
    {
    }
}
