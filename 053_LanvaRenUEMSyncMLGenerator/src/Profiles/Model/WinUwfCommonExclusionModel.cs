/*
 * Pairs a string K with an integer V.
 */
namespace LanvaRen.UEM.SyncML.Generator.Profiles.Model
{
    public class WinUwfCommonExclusionModel
    {
        public string K { get; set; }

        public int V { get; set; }
    }
}
