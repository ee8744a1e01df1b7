/*
 * Entity kinds numbered 0 to 4, with Unknown as the default.
 */
namespace LanvaRen.UEM.DesiredStateManagement.Entity
{
    public enum EntityType
    {
        Unknown = 0,
        Application = 1,
        Profile = 2,
        Script = 3,
        Sensor = 4,
    }
}
