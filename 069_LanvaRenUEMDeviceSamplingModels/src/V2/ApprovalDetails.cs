/*
 * Holds the time an approval was granted; no DateTime kind is enforced.
 */
using System;

namespace LanvaRen.UEM.DeviceSampling.Models.V2
{
    [Serializable]
    public class ApprovalDetails
    {
        public DateTime ApprovedTime { get; set; }
    }
}
