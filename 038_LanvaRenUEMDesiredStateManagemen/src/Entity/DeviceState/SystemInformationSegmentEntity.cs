using System.Diagnostics.CodeAnalysis;
using LanvaRen.UEM.DesiredStateManagement.Messaging.Contracts.Onboarding;

namespace LanvaRen.UEM.DesiredStateManagement.Entity.DeviceState;
[ExcludeFromCodeCoverage]
public sealed class SystemInformationSegmentEntity
{
    public OnboardingDetail Onboarding { get; set; }
}
