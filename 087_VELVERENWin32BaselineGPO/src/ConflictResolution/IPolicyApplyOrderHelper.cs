namespace VELVEREN.Win32.BaselineGPO.ConflictResolution
{
    /// <summary>
    /// Determines the order in which policies should be applied based on existing profiles.
    /// </summary>
    public interface IPolicyApplyOrderHelper
    {
        /// <summary>
        /// Gets the apply order for policies by checking if ADMX profiles exist.
        /// Returns ProfilesFirst if ADMX profiles exist, otherwise BaselinesFirst.
        /// </summary>
        /// <returns>Apply order for policies.</returns>
        Task<PolicyApplyOrder> GetApplyPolicyOrderAsync();
    }
}
