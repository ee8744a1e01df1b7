/*
 * Message that carries one onboarding detail along with the shared base fields.
 */
using System.Diagnostics.CodeAnalysis;

namespace LanvaRen.UEM.DesiredStateManagement.Messaging.Contracts.Onboarding
{
    [ExcludeFromCodeCoverage]
    public class OnboardingStatusChangeMessage : BaseMessage
    {
        public OnboardingDetail OnboardingDetail { get; set; }
    }
}
