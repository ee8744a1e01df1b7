/*
 * An ISource download entry whose Type is always "CACHED_AW", with a settable Url.
 */
namespace LanvaRen.UEM.SyncML.Generator.Model.Api
{
    public class AwCachedSource : ISource
    {
        public string Type => "CACHED_AW";

        public string Url { get; set; }
    }
}
