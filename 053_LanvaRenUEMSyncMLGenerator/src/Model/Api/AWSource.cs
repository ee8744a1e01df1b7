/*
 * An ISource download entry whose Type is always "AW", with a settable Url.
 */
namespace LanvaRen.UEM.SyncML.Generator.Model.Api
{
    public class AWSource : ISource
    {
        public string Type => "AW";

        public string Url { get; set; }
    }
}
