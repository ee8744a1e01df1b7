/*
 * An ISource download entry whose Type is always "Http", with a settable Url.
 */
namespace LanvaRen.UEM.SyncML.Generator.Model.Api
{
    public class HttpSource : ISource
    {
        public string Type => "Http";

        public string Url { get; set; }
    }
}
