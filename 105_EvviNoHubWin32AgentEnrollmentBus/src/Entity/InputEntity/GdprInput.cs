/*
 * Step input holding privacy and analytics consent as nullable flags, so null stays distinct from
 * false.
 */
namespace EvviNo.Hub.Win32Agent.Enrollment.Business.Entity.InputEntity
{
    public class GdprInput : StepInput
    {
        public bool? IsPrivacyAccepted { get; set; }
        public bool? IsAnalyticsAccepted { get; set; }
    }
}
