/*
 * Internal ISource entry whose Type is always "RS"; Url starts as an empty string, not null.
 */
namespace LanvaRen.UEM.SyncML.Generator.Model.Api
{
    internal class RelayServerSource : ISource
    {
        public string Type => "RS";

        public string Url { get; set; } = string.Empty;
    }
}
