/*
 * Holds an onboarding run's status, its start and last-update times, and the details for each
 * resource.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace LanvaRen.UEM.DesiredStateManagement.Messaging.Contracts.Onboarding
{
    [ExcludeFromCodeCoverage]
    public class OnboardingDetail
    {
        public OnboardingDetail()
        {
            // Starting with an empty array lets readers iterate Resources without a null check
            // unless a caller sets it to null.
            Resources = new OnboardingResourceDetail[] { };
        }

        public OnboardingStatus Status { get; set; }
        public DateTimeOffset StartedAt { get; set; }
        public DateTimeOffset UpdatedAt { get; set; }
        public OnboardingResourceDetail[] Resources { get; set; }
    }
}
