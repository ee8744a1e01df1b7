/*
 * Content of the privacy details page. In PrivacyDetailsPageConfig, GetVersionHash is a hash of
 * all that content serialized, so it changes when the content does.
 */
using System.Collections.Generic;

namespace EvviNo.IntelligentHub.GDPR
{
    public interface IPrivacyDetailsPageConfig
    {
        List<IPrivacyDetailsItemContent> AppPermissions { get; set; }

        List<IPrivacyDetailsItemContent> DataCollectionSummary { get; set; }

        string MdmDataUrl { get; set; }

        string EmployerPrivacyPolicyUrl { get; set; }

        string GetVersionHash();
    }
}
