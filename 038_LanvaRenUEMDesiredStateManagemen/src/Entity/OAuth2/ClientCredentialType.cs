/*
 * OAuth2 client credential kinds numbered 0 to 3; ESCC is the default.
 */
#pragma warning disable CS1591

namespace LanvaRen.UEM.DesiredStateManagement.Entity.OAuth2
{
    public enum ClientCredentialType
    {
        ESCC = 0,
        ESREFCC = 1,
        ESEARCC = 2,
        CPCC = 3,
    }
}
