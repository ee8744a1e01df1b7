/*
 * Declares two parameterless registry updates: a TPM WOW6432Node one and one for BitLocker group
 * policies.
 */
namespace VELVEREN.Win32.Utilities.Bitlocker
{
    public interface IBitLockerRegistryOperations
    {
        void UpdateTpmRegistryWow6432Node();

        void UpdateGroupPoliciesInRegistryForBitlockerEncryption();
    }
}
