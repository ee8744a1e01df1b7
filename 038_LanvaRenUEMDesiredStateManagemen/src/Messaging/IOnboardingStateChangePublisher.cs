using System.Threading.Tasks;
using LanvaRen.UEM.DesiredStateManagement.Entity.DeviceState;
using LanvaRen.UEM.DesiredStateManagement.Messaging.Contracts.Onboarding;

namespace LanvaRen.UEM.DesiredStateManagement.Messaging
{
    public interface IOnboardingStateChangePublisher
    {
        /// <summary>
        /// Publish onboarding state changes to Feedback Receiver microservice.
        /// </summary>
        /// <param name="deviceStateEntity">Temporary param - Existing device state.</param>
        /// <param name="newOnboardingDetail">Updated onboard detail object.</param>
        Task PublishAsync(DeviceStateEntity deviceStateEntity, OnboardingDetail newOnboardingDetail);
    }
}
