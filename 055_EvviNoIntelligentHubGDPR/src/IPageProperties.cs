/*
 * Colors and styles the privacy pages are drawn with; colors are read-only while styles can be
 * reassigned. GdprStyle supplies fixed colors and styles looked up from application resources.
 */
using Windows.UI;
using Microsoft.UI.Xaml;

namespace EvviNo.IntelligentHub.GDPR
{
    public interface IPageProperties
    {
        Color PageBackgroundColor { get; }

        Color PrivacyBgColor { get; }

        Color PrivacyTitleColor { get; }

        Color PrivacyContentColor { get; }

        Color PageTitleColor { get; }

        Color PageContentColor { get; }

        Color PrivacyBorderColor { get; }

        Style ButtonStyle { get; set; }

        Style CancelButtonStyle { get; set; }

        Style ProgressRingStyle { get; set; }
    }
}
