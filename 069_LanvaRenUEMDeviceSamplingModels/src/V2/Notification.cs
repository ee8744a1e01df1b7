namespace LanvaRen.UEM.DeviceSampling.Models.V2
{
    using System;
    using LanvaRen.UEM.DeviceSampling.Models.PropertyValidators;
    using FluentValidation;

    /// <summary>
    /// Notification
    /// </summary>
    [Serializable]
    public class Notification : DeviceAttribute
    {
        /// <summary>
        /// Gets or sets the DM client channel status
        /// </summary>
        public DmClientChannelStatus? DmClientChannelStatus { get; set; }

        /// <summary>
        /// Gets or sets the WNS server channel status
        /// </summary>
        public WnsServerChannelStatus? NotificationServiceStatus { get; set; }

        /// <summary>
        /// Gets or sets the WNS channel URI.
        /// </summary>
        public string ChannelUri { get; set; }

        /// <summary>
        /// Gets or sets the DMClient Status modified timestamp
        /// </summary>
        public DateTime? DMClientChannelStatusModifiedOn { get; set; }

        /// <summary>
        /// Gets or sets the Notification Service Status modified timestamp
        /// </summary>
        public DateTime? NotificationServiceStatusModifiedOn { get; set; }

        /// <summary>
        /// Gets or sets the WNS Header details
        /// </summary>
        public string WNSHeaderDetail { get; set; }

        /// <summary>
        /// Gets or sets the application package ID
        /// </summary>
        public string ApplicationPackageId { get; set; }

        /// <summary>
        /// Gets or sets the last PFN replace date and time
        /// </summary>
        public DateTime? LastPfnReplaceDateTime { get; set; }

        /// <summary>
        /// Validator for the class
        /// </summary>
        internal sealed class Validator : AbstractValidator<Notification>
        {
            /// <summary>
            /// Initializes a new instance of the <see cref="Validator"/> class.
            /// </summary>
            private Validator()
            {
                // Each nullable timestamp is converted to UTC and projected into a DateTimeOffset,
                // so the buffer validator compares one time basis regardless of the Kind the
                // device sent. A null timestamp becomes a null DateTimeOffset, which the buffer
                // validator receives as is.
                this.RuleFor(s => s.DMClientChannelStatusModifiedOn != null ? s.DMClientChannelStatusModifiedOn.Value.ToUniversalTime() : (DateTimeOffset?)null).SetValidator(new DateTimeBufferValidator(nameof(DMClientChannelStatusModifiedOn)));
                // The same UTC projection applies to the notification service status time, and the
                // property name is passed so failures name this field.
                this.RuleFor(s => s.NotificationServiceStatusModifiedOn != null ? s.NotificationServiceStatusModifiedOn.Value.ToUniversalTime() : (DateTimeOffset?)null).SetValidator(new DateTimeBufferValidator(nameof(NotificationServiceStatusModifiedOn)));
                // The last PFN replace time follows the same rule; a value sent with an
                // unspecified Kind is treated as local by ToUniversalTime before the check.
                this.RuleFor(s => s.LastPfnReplaceDateTime != null ? s.LastPfnReplaceDateTime.Value.ToUniversalTime() : (DateTimeOffset?)null).SetValidator(new DateTimeBufferValidator(nameof(LastPfnReplaceDateTime)));
            }

            /// <summary>
            /// Gets a static instance of the validator.
            /// </summary>
            internal static Validator Instance { get; } = new Validator();
        }
    }
}
