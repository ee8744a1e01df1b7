/*
 * Declares a single operation that verifies and installs the service.
 */
namespace EvviNo.Hub.Win32Agent.HealthMonitoringServiceBusiness.Implementation
{
    public interface IRecoveryValidator
    {
        void VerifyAndInstallService();
    }
}
