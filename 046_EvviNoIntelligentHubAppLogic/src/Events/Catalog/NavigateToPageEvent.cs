using Microsoft.Toolkit.Mvvm.Messaging.Messages;

namespace EvviNo.IntelligentHub.App.Logic.Events.Catalog;

/// <summary>
/// Event for <see cref="PageType"/> navigation request.
/// </summary>
public class NavigateToPageEvent : ValueChangedMessage<string>
{
    /// <summary>
    /// Initializes a new instance of the <see cref="NavigateToPageEvent"/> class.
    /// </summary>
    /// <param name="value">Type of value is <see cref="PageType"/>.</param>
    public NavigateToPageEvent(string value)
        : base(value)
    {
    }
}
