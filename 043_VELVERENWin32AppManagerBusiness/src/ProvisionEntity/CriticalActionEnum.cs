/*
 * Three critical-action values, numbered -1, 0 and 1.
 */
namespace VELVEREN.Win32.AppManagerBusiness.ProvisionEntity
{
    public enum CriticalActionEnum
    {
        OnErrorContinue = -1,
        Continue = 0,
        OnSuccessContinue = 1,
    }
}
