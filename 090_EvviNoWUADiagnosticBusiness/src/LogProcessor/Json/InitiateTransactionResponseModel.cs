/*
 * Answer to the transaction request: the transaction id used in every chunk and merge URL, plus a
 * maximum chunk size in KB.
 */
namespace EvviNo.WUA.Diagnostic.Business.LogProcessor.Json
{
    using Newtonsoft.Json;
    using System;

    public class InitiateTransactionResponseModel
    {
        [JsonProperty("max_allowed_chunk_size_in_kb")]
        public int MaxAllowedChunkSizeInKB { get; set; }

        [JsonProperty("transaction_uuid")]
        public Guid TransactionUuid { get; set; }
    }
}
