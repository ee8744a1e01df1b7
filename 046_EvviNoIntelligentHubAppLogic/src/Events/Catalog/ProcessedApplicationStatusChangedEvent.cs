using Microsoft.Toolkit.Mvvm.Messaging.Messages;
using EvviNo.IntelligentHub.App.Logic.Models.Catalog;

namespace EvviNo.IntelligentHub.App.Logic.Events.Catalog;

/// <summary>
/// ProcessedApplicationStatus Changed Event.
/// </summary>
public class ProcessedApplicationStatusChangedEvent : ValueChangedMessage<ProcessedApplicationStatusDto>
{
    /// <summary>
    /// Initializes a new instance of the <see cref="ProcessedApplicationStatusChangedEvent"/> class.
    /// </summary>
    /// <param name="value">Value is object of <see cref="ProcessedApplicationStatusDto"/>.</param>
    public ProcessedApplicationStatusChangedEvent(ProcessedApplicationStatusDto value)
        : base(value)
    {
    }
}
