/*
 * Attaches a title, a content string and an image name to a member, which
 * PrivacyDetailsItemContent reads back through reflection.
 */
using System;

namespace EvviNo.IntelligentHub.GDPR.Enums
{
    public class AdditionalInfoAttribute : Attribute
    {
        public string Content { get; }

        public string Image { get; }

        public string Title { get; }

        public AdditionalInfoAttribute(string title, string content, string image)
        {
            Content = content;
            Image = image;
            Title = title;
        }
    }
}
