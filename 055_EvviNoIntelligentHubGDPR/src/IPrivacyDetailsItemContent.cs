/*
 * Title, summary and image path of one entry on a privacy details page.
 */
namespace EvviNo.IntelligentHub.GDPR
{
    public interface IPrivacyDetailsItemContent
    {
        string ImageUrl { get; set; }

        string Summary { get; set; }

        string Title { get; set; }
    }
}
