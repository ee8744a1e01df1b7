using Microsoft.Toolkit.Mvvm.Messaging.Messages;

namespace EvviNo.IntelligentHub.App.Logic.Events.Catalog;

/// <summary>
/// Hub Landing Data Refreshed event; Notifies all subscribers when data reloads.
/// </summary>
public class HubLandingDataRefreshedEvent : ValueChangedMessage<bool>
{
    /// <summary>
    /// Initializes a new instance of the <see cref="HubLandingDataRefreshedEvent"/> class.
    /// Fires when the data refreshes.
    /// </summary>
    public HubLandingDataRefreshedEvent()
        : base(true)
    {
    }
}
