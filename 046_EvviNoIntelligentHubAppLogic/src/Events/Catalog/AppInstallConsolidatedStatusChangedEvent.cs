using Microsoft.Toolkit.Mvvm.Messaging.Messages;
using EvviNo.IntelligentHub.App.Logic.Models.Catalog;

namespace EvviNo.IntelligentHub.App.Logic.Events.Catalog;

/// <summary>
/// App Install Consolidated Status Changed Event.
/// </summary>
public class AppInstallConsolidatedStatusChangedEvent : ValueChangedMessage<ConsolidatedInstallProcessing>
{
    /// <summary>
    /// Initializes a new instance of the <see cref="AppInstallConsolidatedStatusChangedEvent"/> class.
    /// </summary>
    /// <param name="value">Processing Status for Install and Uninstall apps.</param>
    public AppInstallConsolidatedStatusChangedEvent(ConsolidatedInstallProcessing value)
        : base(value)
    {
    }
}
