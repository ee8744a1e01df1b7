/*
 * Describes one resource in an onboarding run; Type and Status are free strings here, not the
 * enums used elsewhere.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace LanvaRen.UEM.DesiredStateManagement.Messaging.Contracts.Onboarding
{
    [ExcludeFromCodeCoverage]
    public class OnboardingResourceDetail
    {
        public string Type { get; set; }
        public Guid Uuid { get; set; }
        public string Name { get; set; }
        public string Version { get; set; }
        public string Status { get; set; }
    }
}
