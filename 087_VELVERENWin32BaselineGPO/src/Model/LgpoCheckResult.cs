/*
 * Result of an LGPO check: whether it is required, whether it is valid, and optional error
 * details.
 */
namespace VELVEREN.Win32.BaselineGPO.Model
{
    public class LgpoCheckResult
    {
        public bool IsRequired { get; set; }
        public bool IsValid { get; set; }
        public ErrorCodes? ErrorCode { get; set; }
        public string ErrorMessage { get; set; }
    }
}
