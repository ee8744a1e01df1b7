using Microsoft.Toolkit.Mvvm.Messaging.Messages;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Navigation;

namespace EvviNo.IntelligentHub.App.Logic.Events;

/// <summary>
/// Event when user logging out.
/// </summary>
public class UserLoggingOutEvent : ValueChangedMessage<Experience>
{
    /// <summary>
    /// Initializes a new instance of the UserLoggingOutEvent.
    /// </summary>
    /// <param name="value">The value.</param>
    public UserLoggingOutEvent(Experience value)
        : base(value)
    {
    }
}
