/*
 * Holds the JSON the server returns after one chunk PUT: the chunk's sequence number, its
 * transaction id and whether the upload succeeded.
 */
namespace EvviNo.WUA.Diagnostic.Business.LogProcessor.Json
{
    using Newtonsoft.Json;
    using System;

    public class BlobChunkTransactionResponse
    {
        [JsonProperty("chunk_sequence_number")]
        public int ChunkSequenceNumber { get; set; }

        [JsonProperty("transaction_uuid")]
        public Guid TransactionUuid { get; set; }

        [JsonProperty("upload_success")]
        public bool UploadSuccess { get; set; }
    }
}
