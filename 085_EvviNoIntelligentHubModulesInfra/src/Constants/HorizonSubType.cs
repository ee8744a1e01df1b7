/*
 * Four upper-case subtype strings that form application and desktop pairs. Each value is its
 * member name upper-cased without separators.
 */
namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Constants;

public static class HorizonSubType
{
    public const string HorizonMultiCloudApplication = "HORIZONMULTICLOUDAPPLICATION";
    public const string HorizonMultiCloudDesktop = "HORIZONMULTICLOUDDESKTOP";
    public const string TitanApplication = "TITANAPPLICATION";
    public const string TitanDesktop = "TITANDESKTOP";
}
