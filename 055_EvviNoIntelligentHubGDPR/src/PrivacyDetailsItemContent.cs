/*
 * Builds one privacy details entry from an AdditionalInformationType by reading the AdditionalInfo
 * attribute on the matching enum field through reflection. The first constructor derives the image
 * path from the attribute's image name. The second uses a caller-given path under /Assets/
 * instead.
 */
using System;
using System.Linq;
using System.Reflection;
using EvviNo.IntelligentHub.GDPR.Enums;

namespace EvviNo.IntelligentHub.GDPR
{
    public class PrivacyDetailsItemContent : IPrivacyDetailsItemContent
    {
        public string ImageUrl { get; set; }

        public string Summary { get; set; }

        public string Title { get; set; }

        public PrivacyDetailsItemContent(AdditionalInformationType additionalInformationType)
        {
            Type enumType = typeof(AdditionalInformationType);
            // ToString gives the member name, and GetMember finds that field. An undefined value
            // such as 99 gives "99", no member matches, and the properties stay null.
            MemberInfo memberInfo = enumType.GetMember(additionalInformationType.ToString()).FirstOrDefault(m => m.DeclaringType == enumType);
            if (memberInfo != null)
            {
                Attribute attribute = memberInfo.GetCustomAttribute(typeof(AdditionalInfoAttribute), false);
                Title = ((AdditionalInfoAttribute)attribute).Title;
                Summary = ((AdditionalInfoAttribute)attribute).Content;
                // For Calendar this yields the relative path
                // ../../Assets/Icons/Information/icon_calendar.svg.
                ImageUrl = "../../Assets/Icons/Information/" + ((AdditionalInfoAttribute)attribute).Image + ".svg";
            }
        }

        public PrivacyDetailsItemContent(AdditionalInformationType additionalInformationType, string overrideImagePath)
        {
            Type enumType = typeof(AdditionalInformationType);
            MemberInfo memberInfo = enumType.GetMember(additionalInformationType.ToString()).FirstOrDefault(m => m.DeclaringType == enumType);
            if (memberInfo != null)
            {
                Attribute attribute = memberInfo.GetCustomAttribute(typeof(AdditionalInfoAttribute), false);
                Title = ((AdditionalInfoAttribute)attribute).Title;
                Summary = ((AdditionalInfoAttribute)attribute).Content;
            }
            // Set even when no member matches, so an undefined value still gets an image; for
            // example, "x.png" becomes "/Assets/x.png".
            ImageUrl = "/Assets/" + overrideImagePath;
        }
    }
}
