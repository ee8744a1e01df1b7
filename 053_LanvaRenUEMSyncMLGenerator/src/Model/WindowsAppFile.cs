/*
 * Describes one stored app file: name, size, blob identifiers and hash, its blob, CDN and AW URLs,
 * and a nullable DownloadAppFromUrl flag.
 */
namespace LanvaRen.UEM.SyncML.Generator.Model
{
    using System;

    public class WindowsAppFile
    {
        public WindowsAppFile()
        { }

        public string FileName { get; set; }

        public long FileSize { get; set; }

        public EntityKey BlobId { get; set; }

        public Guid BlobGuid { get; set; }

        public string BlobFileHash { get; set; }

        public string BlobLink { get; set; }

        public string CdnUrl { get; set; }

        public string AwUrl { get; set; }

        public bool? DownloadAppFromUrl { get; set; }
    }
}
