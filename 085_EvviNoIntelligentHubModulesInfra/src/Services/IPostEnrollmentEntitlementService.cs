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
        /// Returns true if all the entitment where succesfully registered
        /// Returns success count and total entitlement count in the result
        /// </summary>
        Task<(bool success, int registered, int total)> GetAndReconcileAllEntitlements();
    }
}
