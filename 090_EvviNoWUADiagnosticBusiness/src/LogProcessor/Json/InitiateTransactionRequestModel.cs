/*
 * Body of the request that opens a log transaction, giving the whole file size in bytes and its
 * extension.
 */
namespace EvviNo.WUA.Diagnostic.Business.LogProcessor.Json
{
    using Newtonsoft.Json;

    public class InitiateTransactionRequestModel
    {
        [JsonProperty("total_blob_size")]
        public long TotalBlobSize { get; set; }

        [JsonProperty("file_extension")]
        public string? FileExtension { get; set; }
    }
}
