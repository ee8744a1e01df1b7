/*
 * Defines the enums used in compliance work: GPO setting actions, policy states, policy types and
 * the error codes for non-compliance.
 */
namespace VELVEREN.Win32.BaselineGPO.Model.Compliance
{
    public enum GpoSettingActionType 
    {
        AddValue, 
        RemoveValue, 
        RemoveAllValues,
    }

    public enum PolicyState
    {
        NotConfigured,
        Enabled,
        Disabled
    }

    /// <summary>
    /// Numbering starts at 1, so default(PolicyType), which is 0, matches no named member.
    /// </summary>
    public enum PolicyType
    {
        AdmX = 1,
        LocalSecurity = 2,
        AdvancedAudit = 3,
        WindowsRegistry = 4,
        WindowsService = 5,
        WindowsFirewall = 6
    }

    public enum NonCompliantErrorCode
    {
        /// <summary>
        /// Codes start at 5000, apart from the ErrorCodes range of 1002 to 1009.
        /// </summary>
        MisMatchErrorCode = 5000,
        Overridden = 5001
    }
}
