/*
 * Defines an asynchronous report of one device's onboarding detail sample, keyed by device uuid,
 * that returns a boolean.
 */
using System;
using System.Threading.Tasks;
using LanvaRen.UEM.DesiredStateManagement.Messaging.Contracts.Onboarding;

namespace EvviNo.Hub.DeviceState
{
    public interface IOnboardingSampleReporter
    {
        Task<bool> ReportOnboardingDetailSampleAsync(Guid deviceUuid, OnboardingDetail onboardingDetail);
    }
}
