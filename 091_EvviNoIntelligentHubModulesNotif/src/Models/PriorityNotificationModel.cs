using System.Collections.Generic;
using EvviNo.IntelligentHub.Modules.Notifications.Contract.Enums;

namespace EvviNo.IntelligentHub.Modules.Notifications.Contract.Models
{
    /// <summary>
    /// Priority notification model
    /// </summary>
    public class PriorityNotificationModel
    {
        /// <summary>
        /// Gets or sets the created on.
        /// </summary>
        public string CreatedOn { get; set; }

        /// <summary>
        /// Gets or sets the notification id.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets the title name.
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// Gets or sets the sub title.
        /// </summary>
        public string SubTitle { get; set; }

        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets the image.
        /// </summary>
        public string Image { get; set; }

        /// <summary>
        /// Gets or sets the description fields.
        /// </summary>
        public List<DescriptionField> DescriptionFields { get; set; }

        /// <summary>
        /// Gets or sets the links.
        /// </summary>
        public IList<Link> Links { get; set; }

        /// <summary>
        /// Gets or sets the primary button.
        /// </summary>
        public ButtonActions PrimaryButton { get; set; }

        /// <summary>
        /// Gets or sets the secondary button.
        /// </summary>
        public ButtonActions SecondaryButton { get; set; }

        /// <summary>
        /// Gets or sets the tertiary button.
        /// </summary>
        public ButtonActions TertiaryButton { get; set; }

        /// <summary>
        /// Gets or sets the priority.
        /// </summary>
        public Priority? Priority { get; set; }

        /// <summary>
        /// Gets or sets the banner.
        /// </summary>
        public Banner Banner { get; set; }

        /// <summary>
        /// Gets or sets the last action id.
        /// </summary>
        public string LastActionId { get; set; }

        /// <summary>
        /// Gets or sets the due date.
        /// </summary>
        public string DueDate { get; set; }

        /// <summary>
        /// Gets or sets the notification correlation id.
        /// </summary>
        public string NotificationCorrelationId { get; set; }

        /// <summary>
        /// Gets or sets the notification name.
        /// </summary>
        public string NotificationName { get; set; }

        /// <summary>
        /// Gets or sets the created source.
        /// </summary>
        public string CreatedSource { get; set; }

    }
}
