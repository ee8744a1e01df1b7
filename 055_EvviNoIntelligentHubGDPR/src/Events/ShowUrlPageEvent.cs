using Microsoft.Toolkit.Mvvm.Messaging.Messages;

namespace EvviNo.IntelligentHub.GDPR.Events
{
    /// <summary>
    /// The page that opened a URL view.
    /// </summary>
    public enum PageSource
    {
        Privacy,
        DataAnalytics
    }

    public class ShowUrlPageEvent : ValueChangedMessage<ShowUrlParameters>
    {
        public ShowUrlPageEvent(ShowUrlParameters value) : base(value)
        {
        }
    }

    /// <summary>
    /// The URL to show and the page it was opened from.
    /// </summary>
    public class ShowUrlParameters
    {
        public string Url { get; set; }

        public PageSource PageSource { get; set; }
    }
}
