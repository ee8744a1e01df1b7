using Microsoft.Toolkit.Mvvm.Messaging.Messages;

namespace EvviNo.IntelligentHub.App.Logic.Events.Catalog;

/// <summary>
/// Processed Application Status Updated Event.
/// </summary>
public class ProcessedApplicationStatusUpdatedEvent : ValueChangedMessage<bool>
{
    /// <summary>
    /// Initializes a new instance of the <see cref="ProcessedApplicationStatusUpdatedEvent"/> class.
    /// Fires when the processed application status changed.
    /// </summary>
    public ProcessedApplicationStatusUpdatedEvent()
        : base(true)
    {
    }
}
