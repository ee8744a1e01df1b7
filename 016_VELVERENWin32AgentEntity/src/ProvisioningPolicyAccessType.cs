/*
 * Whether provisioning policy reaches old products, new ones, or both.
 */
namespace VELVEREN.Win32.Agent.Entity
{
    public enum ProvisioningPolicyAccessType
    {
        OldProductsOnly = 0,
        NewProductsOnly = 1,
        OldAndNewProducts = 2
    }
}
