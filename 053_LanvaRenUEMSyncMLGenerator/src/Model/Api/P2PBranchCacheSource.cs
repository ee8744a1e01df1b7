/*
 * An ISource download entry whose Type is always "P2P_BC", with a settable Url.
 */
namespace LanvaRen.UEM.SyncML.Generator.Model.Api
{
    public class P2PBranchCacheSource : ISource
    {
        public string Type => "P2P_BC";

        public string Url { get; set; }
    }
}
