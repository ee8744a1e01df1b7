namespace LanvaRen.UEM.SyncML.Generator.Enum
{

    /// <summary>
    /// Blob related constants are kept seperate for SyncML.Generator as Build.Common project 
    /// cannot be referenced in this project.
    /// </summary>
    public static class BlobConstants
    {
        /// <summary>
        /// mapped path to file.
        /// </summary>
        public const string FILECACHE = "~/Cache/{0}";

        /// <summary>
        /// Default chunk size for Content Upload
        /// </summary>
        public const int CHUNKSIZE = 40000;

        /// <summary>
        /// Page Size for file paging
        /// </summary>
        public const int PAGINGSIZE = 1500;

        /// <summary>
        /// Variable used in Content Url to decode parameters(identify secure content)
        /// </summary>
        public const string UID = "u";

        /// <summary>
        /// Default language id
        /// </summary>
        public const int DEFAULTLGID = 7;

        /// <summary>
        /// Content Endpoint
        /// </summary>
        public const string CONTENTENDPOINT = "Content/ContentHandler.ashx?data={0}";

        /// <summary>
        /// Content MetaData Endpoint
        /// </summary>
        public const string CONTENTMETADATAENDPOINT = "Content/ContentMetadataHandler.ashx?data={0}";

        /// <summary>
        /// Relative path format for uploading blobs.
        /// </summary>
        public const string RELATIVEURIFORMAT = "publicblob/{0}/BlobHandler.pblob";

        /// <summary>
        /// App Content Endpoint
        /// </summary>
        public const string APPCONTENTENDPOINT = "Content/AppContentHandler.ashx?data={0}";

        /// <summary>
        /// Root Dropbox URL
        /// </summary>
        public const string ROOTDROPBOXURL = "https://api.dropbox.com/1/metadata/auto/";

        /// <summary>
        /// Http Response content header additional information for reason of retarting the chunk upload process.
        /// </summary>
        public const string INTERNALERRORCODE = "Content-Internal-Error-Code";

        /// <summary>
        /// Equivalent number of bytes for one Madabyte
        /// </summary>
        public const long EquivalentBytesForOneMb = 1000000;

        /// <summary>
        /// Default token validity in minutes (24 hours in minutes)
        /// </summary>
        public const int TokenValidityMinutes = 1440;

        /// <summary>
        /// For peer to peer direct, the blob service will append p2pdirect=true
        /// For branch cache mode, to by pass branch cache related checks, we need to append p2predirect=true
        /// </summary>
        public const string P2PBranchCacheRedirectQueryParameter = "&p2predirect=true";

        /// <summary>
        /// Secure blob URL format with tokens.
        /// {0} is directory on blob Azure container or Actual blob server, 
        /// {1} is light weight container guid,
        /// {2} is Base64 encoded token,
        /// {3} Additional perameters
        /// </summary>
        public const string SECUREBLOBWITHTOKENURLFORMAT = "{0}/{1}?s={2}{3}";

        /// <summary>
        /// HTTP Content Type string, application/json
        /// </summary>
        public const string ContentTypeApplicationJsonVersionTwo = "application/json;version = 2";

        /// <summary>
        /// HTTP Content Type string, application/json
        /// </summary>
        public const string ContentTypeApplicationJson = "application/json";

    }
}
