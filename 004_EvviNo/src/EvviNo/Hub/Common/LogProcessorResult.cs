using EvviNo.Hub.Common.Enums;

namespace EvviNo.Hub.Common
{
    /// <summary>
    /// Outcome of processing (uploading) a collected log package.
    /// </summary>
    public class LogProcessorResult
    {
        public bool IsSuccessStatusCode { get; set; }

        public LogProcessorStatusCode StatusCode { get; set; }

        public string Remarks { get; set; }
    }
}
