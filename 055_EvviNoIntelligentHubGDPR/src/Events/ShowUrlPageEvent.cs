using Microsoft.Toolkit.Mvvm.Messaging.Messages;

namespace EvviNo.IntelligentHub.GDPR.Events
{
    /// <summary>
    /// The page that opened a URL view.
    /// </summary>
    public enum PageSource
    {
        Privacy,
        DataAnalytics,
        // The callers name the source by the link opened: from the privacy page or from the data
        // analytics page.
        PrivacyNotice = Privacy,
        EmployerPrivacyPolicyPage = Privacy,
        RenvivanTrustCenter = DataAnalytics,
        PrivacyTrackingPage = DataAnalytics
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
