using System.Threading.Tasks;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Services
{
    /// <summary>
    /// Interface to provide services to handle the entitlement flow required for the post enrollment requirements.
    /// </summary>
    public interface IPostEnrollmentEntitlementService
    {
        /// <summary>
        /// Get all the uknown device entitlement and try applying them.
        /// Returns whether desired state management is enabled and the app and profile
        /// entitlement counts of the device
        /// </summary>
        Task<(bool dsmEnabled, int appCount, int profileCount)> GetAndReconcileAllEntitlements();
    }
}
