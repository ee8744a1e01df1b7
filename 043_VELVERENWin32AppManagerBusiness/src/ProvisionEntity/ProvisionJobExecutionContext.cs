/*
 * Three execution contexts numbered from one, so zero matches no member.
 */
namespace VELVEREN.Win32.AppManagerBusiness.ProvisionEntity
{
    public enum ProvisionJobExecutionContext
    {
        System = 1,
        Admin = 2,
        CurrentUser = 3
    }
}
