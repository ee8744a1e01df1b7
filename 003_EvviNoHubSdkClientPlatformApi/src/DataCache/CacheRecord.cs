using System;

namespace EvviNo.Hub.Sdk.ClientPlatform.Api.DataCache
{
    /// <summary>
    /// A single record stored in a cache table.
    /// </summary>
    public class CacheRecord
    {
        /// <summary>
        /// Name of the record.
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Hash of the data bytes.
        /// </summary>
        public string Hash { get; set; }
        /// <summary>
        /// Time of the last modification (UTC).
        /// </summary>
        public DateTime LastModified { get; set; }
        /// <summary>
        /// Owner associated with this record.
        /// </summary>
        public string Owner { get; set; }
        /// <summary>
        /// Data of the record.
        /// </summary>
        public HubData Data { get; set; }
        /// <summary>
        /// Serialized data of the record.
        /// </summary>
        public byte[] DataBytes { get; set; }
    }
}
