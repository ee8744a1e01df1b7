/*
 * An ISource entry whose Type is always "P2P"; it names content by BlobId, not by Url.
 */
namespace LanvaRen.UEM.SyncML.Generator.Model.Api
{
    public class P2PSource : ISource
    {
        public string Type => "P2P";

        public string BlobId { get; set; }
    }
}
