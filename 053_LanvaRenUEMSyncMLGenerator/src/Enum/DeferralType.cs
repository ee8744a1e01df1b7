/*
 * NoDeferral is zero, so an unset value means no deferral.
 */
namespace LanvaRen.UEM.SyncML.Generator.Enum
{
    public enum DeferralType
    {
        NoDeferral,
        CustomDeferral,
        UEMDeferral
    }
}
