/*
 * Source origin codes 0 to 3, with Unknown as the default.
 */
namespace LanvaRen.UEM.DesiredStateManagement.Entity
{
    public enum SourceOrigin
    {
        Unknown = 0,
        EntitledResources = 1,
        Overrides = 2,
        Drift = 3,
    }
}
