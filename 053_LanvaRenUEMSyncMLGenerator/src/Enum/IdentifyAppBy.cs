/*
 * Ways to identify an application, by criteria or custom script; zero is Unknown.
 */
namespace LanvaRen.UEM.SyncML.Generator.Enum
{
    public enum IdentifyAppBy
    {
        Unknown,
        DefiningCriteria,
        UsingCustomScript
    }
}
