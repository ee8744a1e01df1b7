/*
 * Kinds of detection criteria in exists and does-not-exist pairs; zero is Unknown.
 */
namespace LanvaRen.UEM.SyncML.Generator.Enum
{
    public enum CriteriaType
    {
        Unknown,
        AppExists,
        AppDoesNotExist,
        FileExists,
        FileDoesNotExist,
        RegistryExists,
        RegistryDoesNotExist
    }
}
