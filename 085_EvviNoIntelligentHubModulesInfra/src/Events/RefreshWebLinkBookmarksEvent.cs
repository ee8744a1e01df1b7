using Microsoft.Toolkit.Mvvm.Messaging.Messages;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Events
{
    /// <summary>
    /// Event being raised to refresh the weblink bookmarks view.
    /// </summary>
    public class RefreshWebLinkBookmarksEvent : ValueChangedMessage<bool>
    {
        /// <summary>
        /// Initializes an instance of <see cref="RefreshWebLinkBookmarksEvent"/>
        /// </summary>
        public RefreshWebLinkBookmarksEvent() : base(true)
        {
        }
    }
}
