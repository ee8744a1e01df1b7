/*
 * An ISource download entry whose Type is always "CACHED_CDN", with a settable Url.
 */
namespace LanvaRen.UEM.SyncML.Generator.Model.Api
{
    public class CdnCachedSource : ISource
    {
        public string Type => "CACHED_CDN";

        public string Url { get; set; }
    }
}
