/*
 * Plain holder for one WNS channel entry, in which every member is nullable or a reference type
 * and may be absent; NotificationV2's validator checks ApplicationPackageId and the three
 * timestamps.
 */
using System;

namespace LanvaRen.UEM.DeviceSampling.Models.V2.Notifications
{
    public class WnsDetail
    {
        public DmClientChannelStatus? ClientChannelStatus { get; set; }

        public WnsServerChannelStatus? NotificationServiceStatus { get; set; }

        public string ChannelUri { get; set; }

        public DateTime? ClientChannelStatusModifiedOn { get; set; }

        public DateTime? NotificationServiceStatusModifiedOn { get; set; }

        public string WNSHeaderDetail { get; set; }

        public string ApplicationPackageId { get; set; }

        public DateTime? LastPfnReplaceDateTime { get; set; }
    }
}
