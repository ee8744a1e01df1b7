/*
 * Registry subkey path under SOFTWARE; the verbatim string keeps the backslash literal.
 */
namespace EvviNo.IntelligentHub.Modules.Infra.Contract.RegistryHelper
{
    public static class RegistryConstants
    {
        public const string LanvaRenFeatureRegistry = @"SOFTWARE\LANVAREN\Feature";
    }
}
