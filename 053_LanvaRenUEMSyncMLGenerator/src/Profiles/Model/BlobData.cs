/*
 * Carries one blob record: an integer Id, a Type string, a Stream and a Url.
 */
namespace LanvaRen.UEM.SyncML.Generator.Profiles.Model
{
    using System.IO;

    public class BlobData
    {
        public int Id { get; set; }

        public string Type { get; set; }

        public Stream Stream { get; set; }

        public string Url { get; set; }
    }
}
