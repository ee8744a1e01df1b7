using Microsoft.Toolkit.Mvvm.Messaging.Messages;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Models;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Events
{
    /// <summary>
    /// Event raised to navigate to another page, in a server error scenario.
    /// </summary>
    public class NavigateToNextPageEvent : ValueChangedMessage<NavigationParameters>
    {
        /// <summary>
        /// Initializes an instance of <see cref="NavigateToNextPageEvent"/>
        /// </summary>
        /// <param name="value">Represents the navigation parameters.</param>
        public NavigateToNextPageEvent(NavigationParameters value) : base(value)
        {
        }
    }
}
