namespace VELVEREN.Win32.BaselineGPO.CommandExecutor.Interface
{
    /// <summary>
    /// Defines the contract for executing ADMX policy operations.
    /// </summary>
    public interface IAdmxCommandExecutor : ICommandExecutor
    {
        /// <summary>
        /// Applies policy settings by invoking policy processing functions with specified content.
        /// </summary>
        /// <param name="isMachinePolicy">True for machine policy (System context), false for user policy (Active User context).</param>
        /// <param name="policyContent">The XML content of the policy to apply.</param>
        /// <param name="revertLatest">Indicates if only latest policy should be reverted.</param>
        /// <returns>True if the policy was applied successfully, false otherwise</returns>
        bool ApplyPolicySettings(bool isMachinePolicy, string policyContent, bool revertLatest = false);
    }
}
